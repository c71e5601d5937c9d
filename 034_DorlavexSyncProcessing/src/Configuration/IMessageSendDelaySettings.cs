/*
 * Two send delays: one for paused consumption and one for waiting on a database commit.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IMessageSendDelaySettings
    {
        TimeSpan DelayForPausedConsumption { get; }
        TimeSpan DelayToWaitForDbCommit { get; }
    }
}
