/*
 * Source processing command shaped like ProcessItem, except that every identifier but
 * CorrelationId has a public setter.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public class ProcessSource : IProcessingTask
    {
        public ProcessSource(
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

        public int EntityID { get; set; }
        public long TaskID { get; set; }

        public string ServerPartition { get; set; }
        public string Subdomain { get; set; }
        /// <summary>
        /// Has no setter, unlike the other properties, so only the constructor assigns it.
        /// </summary>
        public System.Guid CorrelationId { get; }
    }
}
