/*
 * Builds an ISourceSyncer from the data source, logger, UI task scheduler, client info, service
 * source config and event bus. Callers may leave the cancellation token at its default.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using Shared.Logging.Logger;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public interface ISourceSyncerFactory
    {
        ISourceSyncer CreateSourceSyncer(
            IDataSource dataSource,
            ILogger logger,
            TaskScheduler uiTaskScheduler,
            ISyncClientInfo syncClientInfo,
            ServiceSourceConfig sessionServiceSourceConfig,
            IEventBus eventBus,
            bool updateDataItemsMD5,
            CancellationToken cancellationToken = default);
    }
}
