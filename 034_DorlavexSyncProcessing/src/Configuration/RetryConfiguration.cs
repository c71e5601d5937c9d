/*
 * Copies the retry and redelivery counts for the source and item endpoints out of config at
 * construction. Only the two retry counts belong to IRetryConfiguration. The redelivery counts are
 * public on the class but can't be reached through the interface.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    internal class RetryConfiguration: IRetryConfiguration
    {
        public RetryConfiguration(IMassTransitSection massTransitSection)
        {
            ProcessSourceRetryCount = massTransitSection.SourceProcessingEndpoint.RetryCount;
            ProcessItemRetryCount = massTransitSection.ItemProcessingEndpoint.RetryCount;
            ProcessSourceRedeliveryCount = massTransitSection.SourceProcessingEndpoint.RedeliveryCount;
            ProcessItemRedeliveryCount = massTransitSection.ItemProcessingEndpoint.RedeliveryCount;
        }

        public int ProcessSourceRetryCount { get; }
        public int ProcessItemRetryCount { get; }
        public int ProcessSourceRedeliveryCount { get; }
        public int ProcessItemRedeliveryCount { get; }
    }
}
