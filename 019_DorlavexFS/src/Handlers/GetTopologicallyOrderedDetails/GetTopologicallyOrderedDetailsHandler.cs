/*
 * Orders a given set of statement details by building a DAG over them and returning its
 * topologically sorted list.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Calculation;
using Shared.CQS;
using Models = Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetTopologicallyOrderedDetails
{

    internal class GetTopologicallyOrderedDetailsHandler
        : IQueryHandler<GetTopologicallyOrderedDetailsQuery, IList<Models.StatementDetail>>
    {
        /// <inheritdoc />
        public IList<Models.StatementDetail> Handle(GetTopologicallyOrderedDetailsQuery query)
        {
            // ToList copies the input once; a null OriginalDetailsList makes it throw
            // ArgumentNullException.
            var dag = new DAG<Models.StatementDetail>(query.OriginalDetailsList.ToList());
            return dag.TopologicallySortedItems;
        }
    }
}
