/*
 * Builds SourceSyncer instances. It passes the caller's arguments through unchanged and adds the
 * sync API client factory injected into this factory, along with a new DataSourceFileIO for each
 * syncer.
 */
using Dorlavex.Sync.Client.SyncApi;
using Shared.EventBus;
using Shared.Logging.Logger;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public class SourceSyncerFactory : ISourceSyncerFactory
    {
        public SourceSyncerFactory(ISyncApiClientFactory syncApiClientFactory)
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
            // Each call creates a fresh DataSourceFileIO, so syncers made by one factory share
            // only its SyncApiClientFactory.
            return new SourceSyncer(dataSource, logger, uiTaskScheduler, syncClientInfo,
                new DataSourceFileIO(), SyncApiClientFactory, sessionServiceSourceConfig, eventBus,
                updateDataItemsMD5, cancellationToken);
        }
    }
}
