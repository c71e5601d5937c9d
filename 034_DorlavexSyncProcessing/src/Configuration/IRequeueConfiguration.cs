/*
 * Starting requeue delays, as TimeSpans, for item and source tasks that are blocked by a database
 * build or by another task in progress.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IRequeueConfiguration
    {
        TimeSpan InitialItemRelatedDatabaseBuildInProgressDelay { get; }
        TimeSpan InitialSourceRelatedDatabaseBuildInProgressDelay { get; }
        TimeSpan InitialItemProcessingTaskInProgressDelay { get; }
        TimeSpan InitialSourceProcessingTaskInProgressDelay { get; }
    }
}
