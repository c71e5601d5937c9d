/*
 * Hard-coded: 15 retries 2 seconds apart, about 30 seconds of waiting in all.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    internal class TaskNotFoundRetrySettings : ITaskNotFoundRetrySettings
    {
        public int NumRetries { get; } = 15;
        public TimeSpan RetryDelay { get; } = TimeSpan.FromSeconds(2);
    }
}
