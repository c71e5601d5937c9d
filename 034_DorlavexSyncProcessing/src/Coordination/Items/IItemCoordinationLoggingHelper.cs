using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Coordination.Items
{
    /// <summary>
    /// Provides helper functions to fetch related record(s) in the tenant database and log relevant info via Console and NLog.
    /// </summary>
    public interface IItemCoordinationLoggingHelper
    {
        /// <returns>
        /// <see cref="Maybe{EFItemLog}"/> per the result of looking up for a matching ItemLog for the ItemProcessingTask provided.
        /// </returns>
        Maybe<EFItemLog> GetMatchingItemLogForTaskWithLogging(EFItemProcessingTask task);
    }
}
