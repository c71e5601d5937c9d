/*
 * Field-less message type; its constructor hands entity ID, task ID, subdomain and correlation ID
 * to the base event.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public class EnqueueSourceProcessing : ProcessingTaskStatusChangedEvent
    {
        public EnqueueSourceProcessing(
            int entityID,
            long taskID,
            string subdomain,
            System.Guid correlationId)
            : base(entityID, taskID, subdomain, correlationId)
        {
        }
    }
}
