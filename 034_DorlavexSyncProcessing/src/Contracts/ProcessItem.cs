/*
 * Immutable command to process one item. EntityID picks the item's lock, TaskID its processing
 * task, and Subdomain the session scope the delegator opens.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public class ProcessItem : IProcessingTask
    {
        public ProcessItem(
            int entityID,
            long taskID,
            string serverPartition,
            string subdomain,
            System.Guid correlationId)
        {
            EntityID = entityID;
            TaskID = taskID;
            ServerPartition = serverPartition;
            Subdomain = subdomain;
            CorrelationId = correlationId;
        }

        public int EntityID { get; }
        public long TaskID { get; }

        public string ServerPartition { get; }
        public string Subdomain { get; }
        /// <summary>
        /// CorrelationId is copied onto the follow-up events the consumer sends.
        /// </summary>
        public System.Guid CorrelationId { get; }
    }
}
