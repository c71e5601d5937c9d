/*
 * Takes a snapshot of the default item and source server concurrency limits from the massTransit
 * section at construction. It exposes them through IServerPartitionConfiguration without reading
 * the config again.
 */
namespace Dorlavex.Sync.Processing.Configuration
{
    internal class ServerPartitionConfiguration: IServerPartitionConfiguration
    {
        public ServerPartitionConfiguration(IMassTransitSection massTransitSection)
        {
            DefaultItemProcessingServerConcurrencyLimit = massTransitSection.DefaultItemProcessingServerConcurrencyLimit;
            DefaultSourceProcessingServerConcurrencyLimit = massTransitSection.DefaultSourceProcessingServerConcurrencyLimit;
        }

        public int DefaultItemProcessingServerConcurrencyLimit { get; }
        public int DefaultSourceProcessingServerConcurrencyLimit { get; }
    }
}
