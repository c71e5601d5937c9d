/*
 * Builds a RealTimeSourceSyncer from the caller's arguments, giving each new syncer the client
 * factory this factory was built with.
 */
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.SyncApi;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class RealTimeSourceSyncerFactory : ISourceSyncerFactory
    {
        public RealTimeSourceSyncerFactory(ISyncApiClientFactory syncApiClientFactory)
        {
            SyncApiClientFactory = syncApiClientFactory;
        }

        private ISyncApiClientFactory SyncApiClientFactory { get; }

        public ISourceSyncer CreateSourceSyncer(
            IDataSource dataSource,
            ILogger logger,
            TaskScheduler uiTaskScheduler,
            ISyncClientInfo syncClientInfo,
            ServiceSourceConfig sessionServiceSourceConfig,
            IEventBus eventBus,
            bool updateDataItemsMD5,
            CancellationToken cancellationToken)
        {
            // Each syncer gets its own new DataSourceFileIO, while all syncers from this factory
            // share the same injected client factory.
            return new RealTimeSourceSyncer(dataSource, logger, uiTaskScheduler, syncClientInfo, new DataSourceFileIO(), SyncApiClientFactory, sessionServiceSourceConfig, eventBus, updateDataItemsMD5);
        }
    }
}
