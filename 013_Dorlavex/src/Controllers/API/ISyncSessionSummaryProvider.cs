/*
 * Queries sync session summaries for one source ID.
 */
using System.Linq;

namespace Dorlavex.Controllers.API
{
    public interface ISyncSessionSummaryProvider
    {
        IQueryable<SyncSessionSummary> GetSummaries(int sourceID);
    }
}
