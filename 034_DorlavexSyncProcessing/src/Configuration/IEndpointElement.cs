/*
 * Read-only view of one endpoint's settings: queue name, concurrent message limit, retry counts
 * and delays, and redelivery counts and delays.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IEndpointElement
    {
        int ConcurrentMessageLimit { get; }
        string QueueName { get; }
        int RetryCount { get; }
        int RetryDelaySeconds { get; }
        int RedeliveryCount { get; }
        int BaseRedeliverySeconds { get; }
        int MaxRedeliverySeconds { get; }
    }
}
