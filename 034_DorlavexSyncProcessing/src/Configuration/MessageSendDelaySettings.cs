/*
 * Supplies two fixed send delays that ignore configuration: 1 second to wait for a database
 * commit, and 30 seconds before resending while consumption is paused.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    internal class MessageSendDelaySettings : IMessageSendDelaySettings
    {
        private static readonly TimeSpan DEFAULT_DELAY_TO_WAIT_FOR_DB_COMMIT = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan DEFAULT_RESEND_DELAY_FOR_PAUSED_CONSUMPTION = TimeSpan.FromSeconds(30);

        public TimeSpan DelayToWaitForDbCommit => DEFAULT_DELAY_TO_WAIT_FOR_DB_COMMIT;

        public TimeSpan DelayForPausedConsumption => DEFAULT_RESEND_DELAY_FOR_PAUSED_CONSUMPTION;

    }
}
