/*
 * Carries a source log ID for a query whose handler returns the item logs linked to that source
 * log.
 */
using Dorlavex.Master.Contexts.SourceLog;
using Dorlavex.Master.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.ItemLog
{
    public class GetAllForSourceLogIDQuery : IQueryWithSourceLogID<IEnumerable<Models.ItemLog>>
    {
        public GetAllForSourceLogIDQuery(int sourceLogID)
        {
            SourceLogID = sourceLogID;
        }

        public int SourceLogID { get; }
    }
}
