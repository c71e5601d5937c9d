/*
 * Builds each processing queue's address once, from the queue names of the three configured
 * endpoints. It uses MassTransit's "queue:" short form, so a queue name of "items" becomes
 * queue:items and the bus resolves it against its own host.
 */
using System;

namespace Dorlavex.Sync.Processing.Configuration
{
    internal class QueueConfiguration: IQueueConfiguration
    {
        public QueueConfiguration(IMassTransitSection massTransitSection)
        {
            ProcessingCoordinationQueueUri = GetQueueUri(massTransitSection.ProcessingCoordinationEndpoint.QueueName);
            ItemProcessingQueueUri = GetQueueUri(massTransitSection.ItemProcessingEndpoint.QueueName);
            SourceProcessingQueueUri = GetQueueUri(massTransitSection.SourceProcessingEndpoint.QueueName);
        }

        public Uri ProcessingCoordinationQueueUri { get; }
        public Uri ItemProcessingQueueUri { get; }
        public Uri SourceProcessingQueueUri { get; }

        private Uri GetQueueUri(string queueName)
        {
            return new Uri($"queue:{queueName}");
        }
    }
}
