/*
 * Message that adds no fields, passing entity ID, task ID, subdomain and correlation ID straight
 * to the base event.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public class DetermineSourceProcessingEligibility : ProcessingTaskStatusChangedEvent
    {
        public DetermineSourceProcessingEligibility(
            int entityID,
            long taskID,
            string subdomain,
            System.Guid correlationId)
            : base(entityID, taskID, subdomain, correlationId)
        {
        }
    }
}
