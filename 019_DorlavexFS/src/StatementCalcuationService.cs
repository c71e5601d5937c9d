/*
 * Exposes a handler for topologically ordering statement details, built once and returned on every
 * read.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Shared.CQS;
using Shared.Sql;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.GetTopologicallyOrderedDetails;
using Dorlavex.FS.Models;
using Dorlavex.FS.Queries;

namespace Dorlavex.FS
{
    public class StatementCalcuationService
    {
        public StatementCalcuationService()
        {
            // No dependencies are injected; the handler is created with its default constructor.
            GetTopologicallyOrderedDetails = new GetTopologicallyOrderedDetailsHandler();
        }

        public IQueryHandler<GetTopologicallyOrderedDetailsQuery, IList<StatementDetail>> GetTopologicallyOrderedDetails { get; }
    }
}
