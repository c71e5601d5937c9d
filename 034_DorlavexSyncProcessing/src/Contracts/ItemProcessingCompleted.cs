/*
 * Event sent to the processing coordination queue once an item finishes. It adds the finish time
 * to the base identifiers, and ProcessItemConsumer takes that time from the UTC clock.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public class ItemProcessingCompleted : ProcessingTaskStatusChangedEvent
    {
        public ItemProcessingCompleted(
            int entityID,
            long taskID,
            string subdomain,
            System.Guid correlationId,
            System.DateTime completeTime)
            : base(entityID, taskID, subdomain, correlationId)
        {
            CompleteTime = completeTime;
        }

        public System.DateTime CompleteTime { get; }
    }
}
