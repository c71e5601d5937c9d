using System.Collections.Generic;
using Shared.CQS;
using Models = Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetTopologicallyOrderedDetails
{
    /// <summary>
    /// Given an original list/enumerable/whatever of statement details, topologically sort it
    /// and return it in a list.
    /// </summary>
    public class GetTopologicallyOrderedDetailsQuery : IQuery<IList<Models.StatementDetail>>
    {
        /// <summary>
        /// Any enumerable is accepted. The handler enumerates it once, into a list.
        /// </summary>
        public IEnumerable<Models.StatementDetail> OriginalDetailsList { get; set; }
    }
}
