/*
 * Event telling the coordination queue an item cannot be processed yet. ProcessItemConsumer sends
 * it when a related database build is in progress or the upload session is not ready.
 */
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using Dorlavex.Sync.Server.Util;

namespace Dorlavex.Sync.Processing.Contracts
{
    public class ItemUnableToProcess : ProcessingTaskStatusChangedEvent
    {
        public ItemUnableToProcess(
            int entityID,
            long taskID,
            string subdomain,
            System.Guid correlationId,
            UnableToProcessReason reason,
            string reasonMessage)
            : base(entityID, taskID, subdomain, correlationId)
        {
            Reason = reason;
            // Long reason text is shortened to the shared message string length limit.
            ReasonMessage = reasonMessage.FriendlyTruncateIfOverLimit(MessageConstraints.STRING_PROPERTY_MAX_LENGTH);
        }

        public UnableToProcessReason Reason { get; }
        public string ReasonMessage { get; }
    }
}
