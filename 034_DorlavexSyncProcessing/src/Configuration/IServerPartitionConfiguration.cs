/*
 * Default server concurrency limits for item processing and for source processing.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    public interface IServerPartitionConfiguration
    {
        int DefaultItemProcessingServerConcurrencyLimit { get; }
        int DefaultSourceProcessingServerConcurrencyLimit { get; }
    }
}
