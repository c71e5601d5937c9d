/*
 * Immutable query carrying one source log ID; implementing IQueryWithSourceLogID lets the
 * source-log authorisation decorator check access before handling.
 */
using Dorlavex.Master.Models;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog
{
    public class GetBySourceLogIDQuery : IQueryWithSourceLogID<Models.SourceLog>, IQuery<Models.SourceLog>
    {
        public GetBySourceLogIDQuery(int sourceLogID)
        {
            SourceLogID = sourceLogID;
        }

        public int SourceLogID { get; }
    }
}
