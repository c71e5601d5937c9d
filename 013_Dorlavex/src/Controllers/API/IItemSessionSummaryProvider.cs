/*
 * Queries item session summaries for one upload session ID.
 */
using System.Linq;

namespace Dorlavex.Controllers.API
{
    public interface IItemSessionSummaryProvider
    {
        IQueryable<ItemSessionSummary> GetSummaries(long uploadSessionID);
    }
}
