/*
 * Failure event for an item processing task, carrying a finish time and a description alongside
 * the base identifiers.
 */
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Server.Util;

namespace Dorlavex.Sync.Processing.Contracts
{
    public class ItemProcessingFailed : ProcessingTaskStatusChangedEvent
    {
        public ItemProcessingFailed(
            int entityID,
            long taskID,
            string subdomain,
            System.Guid correlationId,
            System.DateTime completeTime,
            string info)
            : base(entityID, taskID, subdomain, correlationId)
        {
            CompleteTime = completeTime;
            // Info is shortened by the shared helper when longer than
            // MessageConstraints.STRING_PROPERTY_MAX_LENGTH, keeping message strings within one
            // limit.
            Info = info.FriendlyTruncateIfOverLimit(MessageConstraints.STRING_PROPERTY_MAX_LENGTH);
        }

        public System.DateTime CompleteTime { get; }
        public string Info { get; }
    }
}
