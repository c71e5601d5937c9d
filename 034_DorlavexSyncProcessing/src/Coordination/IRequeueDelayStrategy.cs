using System;
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.Coordination
{
    /// <summary>
    /// Strategy that returns item/source delays depending on the unableToProcessReason.
    /// </summary>
    public interface IRequeueDelayStrategy
    {
        /// <summary>
        /// Delay before the next attempt at a source task, chosen by the reason it could not run.
        /// </summary>
        TimeSpan GetSourceTaskDelay(UnableToProcessReason unableToProcessReason);
        /// <summary>
        /// Delay before the next attempt at an item task, chosen by the reason it could not run.
        /// </summary>
        TimeSpan GetItemTaskDelay(UnableToProcessReason unableToProcessReason);
    }
}
