/*
 * Read-only view of the massTransit configuration section that the configuration classes take in
 * their constructors. It covers the bus mode switches and remote host region, default wait,
 * prefetch and concurrency values, initial requeue delays in whole seconds, the three endpoints,
 * and the shared error and dead-letter queue names.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IMassTransitSection
    {
        int DefaultCoordinationPrefetchCount { get; }
        ushort DefaultEndpointWaitTimeSeconds { get; }
        int DefaultItemProcessingServerConcurrencyLimit { get; }
        int DefaultSourceProcessingServerConcurrencyLimit { get; }
        int InitialItemDatabaseBuildInProgressRequeueDelaySeconds { get; }
        int InitialItemProcessingTaskInProgressRequeueDelaySeconds { get; }
        int InitialSourceDatabaseBuildInProgressRequeueDelaySeconds { get; }
        int InitialSourceProcessingTaskInProgressRequeueDelaySeconds { get; }
        bool InMemoryBusEnabled { get; }
        bool LocalstackEnabled { get; }
        int LocalstackPort { get; }
        IEndpointElement ItemProcessingEndpoint { get; }
        IEndpointElement ProcessingCoordinationEndpoint { get; }
        string RemoteBusHostRegion { get; }
        IEndpointElement SourceProcessingEndpoint { get; }
        string ErrorQueueName { get; }
        string DeadLetterQueueName { get; }
    }
}
