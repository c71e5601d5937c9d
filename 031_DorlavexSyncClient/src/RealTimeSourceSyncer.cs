/*
 * Runs a real-time sync of one data source against the service through three calls in order.
 * PrepareAsync creates the API client and fetches the server source and its items. StartAsync
 * syncs each eligible real-time item one at a time. Complete saves real-time information to file
 * and reports completion. Status is the shared state: PrepareAsync sets it to Syncing, and any
 * caught exception sets it to Failed, which makes StartAsync return early and Complete skip the
 * Completed event. Exceptions are never rethrown; they are logged, raised through
 * ExceptionOccurred and reflected in the returned status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{

    public class RealTimeSourceSyncer : ISourceSyncer
    {
        public RealTimeSourceSyncer(IDataSource dataSource,
            ILogger logger,
            TaskScheduler uiTaskScheduler,
            ISyncClientInfo syncClientInfo,
            IDataSourceFileIO dataSourceFileIo,
            ISyncApiClientFactory syncApiClientFactory,
            ServiceSourceConfig sessionServiceSourceConfig,
            IEventBus eventBus,
            bool updateDataItemsMD5 = true)
        {
            SyncClientInfo = syncClientInfo;
            DataSource = dataSource;
            UiTaskScheduler = uiTaskScheduler;
            Logger = logger;
            DataSourceFileIo = dataSourceFileIo;
            SyncApiClientFactory = syncApiClientFactory;
            SessionServiceSourceConfig = sessionServiceSourceConfig;
            EventBus = eventBus;
            UpdateDataItemsMD5 = updateDataItemsMD5;
        }

        private ISyncApiClientFactory SyncApiClientFactory { get; }

        private IDataSource DataSource { get; }
        private IDataSourceFileIO DataSourceFileIo { get; }

        private ServiceSourceConfig SessionServiceSourceConfig { get; }
        /// <summary>
        /// Set by PopulateClientItems in StartAsync and read by UpdateItemsOnServerAsync right
        /// after it.
        /// </summary>
        private IEnumerable<ItemDto> EnabledRealTimeClientItems { get; set; }
        /// <summary>
        /// Counts items whose syncer reported Failed; StartAsync turns a nonzero count into one
        /// ItemFailedException once every item has run.
        /// </summary>
        private int FailedItems { get; set; }
        private ILogger Logger { get; }
        private IHwmValueProvider HwmValueProvider { get; set; }

        private IEventBus EventBus { get; }
        private bool UpdateDataItemsMD5 { get; }
        private int PassedItems { get; set; }

        private IEnumerable<ItemDto> ServerItemsForCurrentSource { get; set; }
        /// <summary>
        /// Stays null unless DataSource.OnlySyncItemsBeingUsed is true when PrepareAsync runs.
        /// </summary>
        private IEnumerable<ItemDto> ServerItemsUsedByDatabases { get; set; }

        private SourceDto ServerSource { get; set; }
        private SourceSyncerStatus Status { get; set; }
        private ISyncApiClient SyncApiClient { get; set; }

        private ISyncClientInfo SyncClientInfo { get; }

        private TaskScheduler UiTaskScheduler { get; }


        /// <summary>
        /// Must run before StartAsync, which relies on SyncApiClient, ServerSource and the server
        /// item lists set here. Status is set to Syncing first, so a failure in client creation or
        /// either fetch leaves it Failed.
        /// </summary>
        public async Task<SourceSyncerStatus> PrepareAsync(Uri serviceUrl, string serverSourceName)
        {
            try
            {
                Status = SourceSyncerStatus.Syncing;
                SyncApiClient = SyncApiClientFactory.CreateClient(serviceUrl, SessionServiceSourceConfig.ServiceUsername, SessionServiceSourceConfig.ServicePassword, SyncClientInfo, Logger, EventBus);
                await PopulateServerSourceAsync(serverSourceName);
                await PopulateServerItemsAsync();
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return Status;
        }

        public async Task<SourceSyncerStatus> StartAsync(IParametersProvider parametersProvider)
        {
            // Anything other than Syncing means PrepareAsync failed or the run is already over, so
            // the status is returned with no work done.
            if (Status != SourceSyncerStatus.Syncing)
            {
                return Status;
            }

            Logger.Debug($"Client batch size is {DataSource.RealTimeRecordLimit}.");

            try
            {
                CheckRealTimeIsEnabledForDataSource();
                LogStartingInfo(parametersProvider);
                LogParameters(parametersProvider);
                // One provider is built per start from the source name with parameters applied,
                // and every item syncer of this run shares it together with the API client.
                HwmValueProvider = new HwmValueProvider(parametersProvider.ApplyParameters(SessionServiceSourceConfig.SourceName), SyncApiClient, Logger);
                DataSource.UpdateChildren(Logger, parametersProvider);
                PopulateClientItems(parametersProvider);
                await UpdateItemsOnServerAsync(parametersProvider);

                // Item failures don't stop the loop; they surface only here, so Status becomes
                // Failed even if some items passed, e.g. 2 failed and 5 passed give
                // ItemFailedException(2, 5).
                if (FailedItems > 0)
                {
                    throw new ItemFailedException(FailedItems, PassedItems);
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }

            return Status;
        }

        /// <summary>
        /// Does all its work synchronously and returns an already completed task holding the
        /// resulting status.
        /// </summary>
        public Task<SourceSyncerStatus> CompleteAsync(IServiceLogsProvider serviceLogsProvider)
        {
            Complete();
            return Task.FromResult(Status);
        }

        /// <summary>
        /// The file is saved whatever the status is. If saving throws, Status becomes Failed, so
        /// the check below skips HandleCompleted and Completed is not raised.
        /// </summary>
        public void Complete()
        {
            try
            {
                DataSourceFileIo.SaveRealTimeInformationToFile(DataSource);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            if (Status == SourceSyncerStatus.Syncing)
            {
                HandleCompleted();
            }
        }


        private void CheckRealTimeIsEnabledForDataSource()
        {
            if (!DataSource.IsRealTimeFeatureEnabled)
            {
                throw new Exception("This data source has not been configured for real time.");
            }
        }

        private void HandleCompleted()
        {
            Status = SourceSyncerStatus.Completed;
            Logger.Info("Complete.");
            OnCompleted();
        }

        /// <summary>
        /// Shared by every public method's catch block; after this, StartAsync returns early and
        /// Complete does not mark the run Completed.
        /// </summary>
        private void HandleException(Exception exception)
        {
            Status = SourceSyncerStatus.Failed;
            Logger.Error("Real time sync failed." + Environment.NewLine + exception.GetMessage());
            OnException(exception);
        }

        private void LogParameters(IParametersProvider parametersProvider)
        {
            // Ordered by name so the parameter log lines come out in a stable order.
            foreach (var parameter in parametersProvider.GetParameters().OrderBy(p => p.Name))
            {
                Logger.Info("Using parameter '" + parameter.Name + "' = '" + parameter.DisplayValue + "'");
            }
        }

        private void LogStartingInfo(IParametersProvider parametersProvider)
        {
            Logger.Info($"Sync client: {SyncClientInfo.GetName()} {SyncClientInfo.GetVersion()} {(Environment.Is64BitProcess ? "64-bit" : "32-bit")}");
            Logger.Info("Starting real time sync process for source '" + parametersProvider.ApplyParameters(SessionServiceSourceConfig.SourceName) + "' to service '" +
                         SessionServiceSourceConfig.ServiceUrl + "'.");
        }

        private void PopulateClientItems(IParametersProvider parametersProvider)
        {
            var clientItems = DataSource.GetAllClientItems(parametersProvider).ToList();
            EnabledRealTimeClientItems = clientItems.EnabledRealTimeItems();
        }

        private async Task PopulateServerItemsAsync()
        {
            Logger.Info("Fetching existing items from service.");
            ServerItemsForCurrentSource = await SyncApiClient.GetItemsAsync(ServerSource);
            // The used-items list is fetched only when the data source restricts sync to items in
            // use; EligibleRealTimeItems gets both the flag and the possibly null list.
            if (DataSource.OnlySyncItemsBeingUsed)
            {
                ServerItemsUsedByDatabases = await SyncApiClient.GetItemsThatAreUsedAsync(ServerSource);
            }
        }

        private async Task PopulateServerSourceAsync(string dataSourceName)
        {
            Logger.Info("Connecting to service.");
            ServerSource = await SyncApiClient.GetSourceAsync(dataSourceName);
            // A missing source throws, and PrepareAsync's catch turns that into a Failed status.
            if (ServerSource == null)
            {
                throw new Exception("The source '" + dataSourceName + "' does not exist. Real time mode cannot run.");
            }
        }

        private async Task UpdateItemOnServerAsync(ItemDto item, IParametersProvider parametersProvider)
        {
            // Matches the server item to a client data item by its output name with parameters
            // applied, taking the first match. No match and a non-ODBCQueryDataItem both give
            // null.
            var queryDataItem = DataSource.GetAllTabularDataItems().FirstOrDefault(di => di.GetOutputName(parametersProvider) == item.Name) as ODBCQueryDataItem;

            if (queryDataItem == null)
            {
                // This throw is not counted in FailedItems; it ends the item loop and reaches
                // StartAsync's catch, so the remaining items are not synced.
                throw new Exception("Data item '" + item.Name + "' is not an SQL data item.");
            }

            // RealTimeRecordLimit is passed as the per-item batch size, the same value StartAsync
            // logs as the client batch size.
            var itemSyncer = new RealTimeItemSyncer(item, queryDataItem, Logger, parametersProvider, HwmValueProvider, DataSource.RealTimeRecordLimit);

            await itemSyncer.StartAsync(SyncApiClient);

            // The item syncer reports failure through its Failed flag rather than by throwing, so
            // the loop can go on to the next item.
            if (itemSyncer.Failed)
            {
                FailedItems++;
            }
            else
            {
                PassedItems++;
            }
        }

        private async Task UpdateItemsOnServerAsync(IParametersProvider parametersProvider)
        {
            Logger.Info("Starting sync of real time items.");
            // Eligibility is worked out from the enabled client items, the server's items for this
            // source and, when usage filtering is on, the items used by databases.
            var eligibleRealTimeItems = new EligibleRealTimeItems(EnabledRealTimeClientItems, ServerItemsForCurrentSource, Logger, DataSource.OnlySyncItemsBeingUsed, ServerItemsUsedByDatabases);

            // Items are synced one after another; each is awaited before the next starts.
            foreach (var eligibleRealTimeItem in eligibleRealTimeItems)
            {
                await UpdateItemOnServerAsync(eligibleRealTimeItem, parametersProvider);
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        #region Events

        public event EventHandler Cancelled;
        public event EventHandler Completed;
        public event EventHandler<DoubleArg> CurrentActionProgressChanged;
        public event EventHandler CurrentActionProgressIsIndeterminate;
        public event EventHandler<NullableIntPairArg> CurrentItemIndexChanged;
        public event EventHandler<ExceptionArg> ExceptionOccurred;
        public event EventHandler<DoubleArg> ProgressChanged;

        /// <summary>
        /// Runs the Completed handlers on the UI scheduler and blocks until they finish, so
        /// Complete returns only after they have run.
        /// </summary>
        private void OnCompleted()
        {
            Task.Factory.StartNew(() => { Completed?.Invoke(this, null); }, CancellationToken.None, TaskCreationOptions.None, UiTaskScheduler).GetAwaiter().GetResult();
        }

        private void OnException(Exception exception)
        {
            // Unlike OnCompleted this does not wait; the ExceptionOccurred handlers run later on
            // the UI scheduler.
            Task.Factory.StartNew(() => { ExceptionOccurred?.Invoke(this, new ExceptionArg(exception)); }, CancellationToken.None, TaskCreationOptions.None, UiTaskScheduler);
        }

        #endregion
    }
}
