/*
 * How many retries to make, and how far apart, when a task isn't found.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    internal interface ITaskNotFoundRetrySettings
    {
        int NumRetries { get; }
        TimeSpan RetryDelay { get; }
    }
}
