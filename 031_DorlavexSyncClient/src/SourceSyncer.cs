/*
 * Runs one data source's sync session against a remote sync service in three public phases that
 * must be called in order. PrepareAsync connects, finds or creates the server source, starts the
 * session, uploads the sync file and fetches the server's items. StartAsync works out which client
 * items are new, enabled and eligible, creates and queues them, then syncs each one through an
 * ItemSyncer. CompleteAsync has the service process the source, ends the session, saves the data
 * source and posts log entries. The phases share state kept in properties, and each phase ends by
 * returning Status rather than rethrowing, after routing cancellation and failures through
 * HandleCancelled or HandleException.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using Shared.Logging.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Extensions;
using ILogger = Shared.Logging.Logger.ILogger;

namespace Dorlavex.Sync.Client
{
    public class SourceSyncer : ISourceSyncer, IDisposable
    {
        /// <summary>
        /// Guards Dispose so that directory teardown runs at most once.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Set by PopulateClientItems to a materialised list of every client item, enabled or not;
        /// UpdateItemsOnServerAsync walks this list so that each item gets an index event and,
        /// where it is skipped, a reason.
        /// </summary>
        public IEnumerable<ItemDto> AllClientItems { get; set; } = null;
        private IDataSource DataSource { get; }
        /// <summary>
        /// Enabled items, minus real-time items whose server copy is already "Available"; built
        /// after the server items are refreshed so that newly created items are included.
        /// </summary>
        private IEnumerable<ItemDto> EligibleClientItemsForSync { get; set; } = null;
        private ISyncClientInfo SyncClientInfo { get; }
        private IEnumerable<ItemDto> EnabledClientItems { get; set; } = null;
        /// <summary>
        /// FailedItems and PassedItems count ItemSyncer outcomes; FailedItems also counts enabled
        /// items that have no server record, and any non-zero value fails StartAsync.
        /// </summary>
        private int FailedItems { get; set; }
        /// <summary>
        /// Sum of the ProgressWeights completed so far; overall percent is this value over TOTAL.
        /// </summary>
        private double ProgressCumulative { get; set; }
        private int PassedItems { get; set; }
        private ISyncApiClientFactory SyncApiClientFactory { get; }
        /// <summary>
        /// Fetched in PopulateServerItemsAsync and fetched again after new items are created, so
        /// that later lookups by name find them.
        /// </summary>
        private IEnumerable<ItemDto> ServerItemsForCurrentSource { get; set; } = null;
        /// <summary>
        /// Only fetched when OnlySyncItemsBeingUsed is set; every read of it is guarded by that
        /// same flag, so it stays null otherwise.
        /// </summary>
        private IEnumerable<ItemDto> ServerItemsUsedByDatabases { get; set; } = null;
        /// <summary>
        /// Null until PopulateServerSourceAsync runs; cancellation and log posting check it before
        /// making server calls.
        /// </summary>
        private SourceDto ServerSource { get; set; } = null;
        /// <summary>
        /// Relative weights of the sync steps; TOTAL is 5+10+5+5+5+5+5+80 = 120, so GET_SOURCE
        /// alone moves the overall bar by 5/120, about 4.2%.
        /// </summary>
        private static class ProgressWeights
        {
            public const double CHECKING_ITEMS = 5;
            public const double CREATE_ITEMS = 10;
            public const double CREATE_SOURCE = 5;
            public const double GET_ITEMS = 5;
            public const double GET_SOURCE = 5;
            public const double START_SOURCE_SYNC = 5;
            public const double SEND_SYNC_FILE = 5;
            /// <summary>
            /// A const may refer to UPDATE_ITEMS even though it is declared after it, because C#
            /// constants are resolved regardless of declaration order.
            /// </summary>
            public const double TOTAL = GET_SOURCE + CREATE_SOURCE + SEND_SYNC_FILE + GET_ITEMS + CHECKING_ITEMS + START_SOURCE_SYNC + UPDATE_ITEMS + CREATE_ITEMS;
            public const double UPDATE_ITEMS = 80;
        }
        private CancellationToken CancellationToken { get; }
        private IDataSourceFileIO DataSourceFileIo { get; }
        private ServiceSourceConfig SessionServiceSourceConfig { get; }
        private ILogger Logger { get; }
        /// <summary>
        /// Built in StartAsync and handed to every ItemSyncer created after that.
        /// </summary>
        private IHwmValueProvider HwmValueProvider { get; set; } = null;
        private SourceSyncerStatus Status { get; set; }
        /// <summary>
        /// Created in PrepareAsync; the other phases call the service through it, so PrepareAsync
        /// has to run first.
        /// </summary>
        private ISyncApiClient SyncApiClient { get; set; } = null;
        private TaskScheduler UiTaskScheduler { get; }
        private ITaskBasedDispatcher TaskBasedDispatcher { get; }
        private IEventBus EventBus { get; }
        private bool UpdateDataItemsMD5 { get; }
        private ServiceRestartedRetryWrapper ServiceRestartedRetryWrapper { get; }
        private SourceSessionExceptionHandler SourceSessionExceptionHandler { get; }
        /// <summary>
        /// Becomes true once the server session has started. It decides whether cancellation must
        /// cancel that session, whether CompleteAsync processes and ends it, and whether log
        /// entries are posted.
        /// </summary>
        private bool SyncStarted { get; set; } = false;

        public event EventHandler Cancelled;
        public event EventHandler Completed;
        public event System.EventHandler<DoubleArg> CurrentActionProgressChanged;
        public event EventHandler CurrentActionProgressIsIndeterminate;
        public event System.EventHandler<NullableIntPairArg> CurrentItemIndexChanged;
        public event System.EventHandler<ExceptionArg> ExceptionOccurred;
        public event EventHandler<DoubleArg> ProgressChanged;
        /// <summary>
        /// Builds the UI-scheduler dispatcher, the restart-retry wrapper and the session exception
        /// handler, then prepares the working directories, so constructing the syncer already
        /// touches the file system.
        /// </summary>
        public SourceSyncer(
            IDataSource dataSource,
            ILogger logger,
            TaskScheduler uiTaskScheduler,
            ISyncClientInfo syncClientInfo,
            IDataSourceFileIO dataSourceFileIo,
            ISyncApiClientFactory syncApiClientFactory,
            ServiceSourceConfig sessionServiceSourceConfig,
            IEventBus eventBus,
            bool updateDataItemsMD5 = true,
            CancellationToken cancellationToken = default
            )
        {
            SyncClientInfo = syncClientInfo;
            DataSource = dataSource;
            UiTaskScheduler = uiTaskScheduler;
            EventBus = eventBus;
            Logger = logger;
            DataSourceFileIo = dataSourceFileIo;
            SessionServiceSourceConfig = sessionServiceSourceConfig;
            TaskBasedDispatcher = new TaskBasedDispatcher(UiTaskScheduler);
            ServiceRestartedRetryWrapper = new ServiceRestartedRetryWrapper(EventBus);
            // The handler receives a lambda rather than the client itself, because SyncApiClient
            // is still null here and is only created in PrepareAsync.
            SourceSessionExceptionHandler = new SourceSessionExceptionHandler(() => SyncApiClient, ServiceRestartedRetryWrapper, eventBus, logger);
            SyncApiClientFactory = syncApiClientFactory;
            CancellationToken = cancellationToken;
            UpdateDataItemsMD5 = updateDataItemsMD5;
            SetUpDirectories();
        }

        /// <summary>
        /// Enabled client items that have no server item of the same name;
        /// CreateItemsNotOnServerAsync creates them, and CreateItemSyncer marks the matching
        /// syncers with IsNew.
        /// </summary>
        public IEnumerable<ItemDto> NewItems { get; private set; } = null;
        /// <summary>
        /// Shows an indeterminate bar while the server cancels the session; callers only reach this
        /// once a session has started and ServerSource is known.
        /// </summary>
        private async Task CancelAsync()
        {
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Cancelling source sync.");
            OnCurrentActionProgressIsIndeterminate();
            await SyncApiClient.CancelSourceSyncAsync(ServerSource);
        }
        /// <summary>
        /// Only reachability is checked: the version returned is not inspected, and any failure is
        /// rethrown as a ServerSideProcessingException whose message points at the service URL.
        /// </summary>
        private async Task CompareVersionCompatibilityAsync()
        {
            try
            {
                await SyncApiClient.GetDorlavexVersionAsync();
            }
            catch
            {
                throw new ServerSideProcessingException(
                    "Unable to determine service availability. Please check the Service URL is correct.");
            }
        }
        /// <summary>
        /// Creates each new item under the server source's ID; the CREATE_ITEMS weight is added
        /// once, however many items there are, including none.
        /// </summary>
        private async Task CreateItemsNotOnServerAsync()
        {
            ThrowIfCancelled();
            if (NewItems.Any())
                EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"Creating new items on service.");
            foreach (var item in NewItems)
            {
                EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"Creating item '{item.Name}' on service.");
                await SyncApiClient.CreateItemAsync(ServerSource.ID, item);
            }
            IncrementProgress(ProgressWeights.CREATE_ITEMS);
        }
        /// <summary>
        /// Does nothing when no server source was ever obtained.
        /// </summary>
        private async Task CreateLogEntriesAsync(IServiceLogsProvider serviceLogsProvider)
        {
            if (ServerSource != null)
                await SyncApiClient.CreateLogEntriesAsync(ServerSource, serviceLogsProvider.LogEntries).ConfigureAwait(false);
        }
        /// <summary>
        /// Builds the syncer for one item, matching it against NewItems by name, and forwards its
        /// progress to the current-action bar, not the overall bar.
        /// </summary>
        private ItemSyncer CreateItemSyncer(ItemDto item, Dorlavex.Sync.Client.TabularDataItem dataItem, IParametersProvider parametersProvider)
        {
            ItemSyncer itemSyncer = new ItemSyncer(
                item,
                DataSource,
                dataItem,
                DataSourceFileIo,
                Logger,
                parametersProvider,
                HwmValueProvider,
                UiTaskScheduler,
                EventBus,
                UpdateDataItemsMD5)
            {
                IsNew = NewItems.Any(i => i.Name == item.Name)
            };
            itemSyncer.ProgressChanged += ItemSyncer_ProgressChanged;
            return itemSyncer;
        }
        private async Task EndSourceSyncAsync()
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Finalising sync for source.");
            await SyncApiClient.EndSourceSyncAsync(ServerSource);
        }

        private void ItemSyncer_ProgressChanged(object sender, DoubleArg e)
        {
            OnCurrentActionProgressChangedEvent(e.Value);
        }
        /// <summary>
        /// Sets Status to Cancelled before any server call, so it stays Cancelled unless
        /// CancelAsync throws and the caller then turns that into Failed.
        /// </summary>
        private async Task HandleCancelled()
        {
            Status = SourceSyncerStatus.Cancelled;
            if (SyncStarted && ServerSource != null)
            {
                await CancelAsync();
            }
            OnCancelled();
        }
        /// <summary>
        /// Forces both bars to 100 whatever the accumulated weights reached, for example when
        /// skipped items left part of the UPDATE_ITEMS share unused.
        /// </summary>
        private async Task HandleCompleted()
        {
            Status = SourceSyncerStatus.Completed;
            OnCurrentActionProgressChangedEvent(100);
            OnProgressChangedEvent(100);
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Complete.");
            await OnCompleted();
        }
        /// <summary>
        /// Status is set to Failed first. ExceptionOccurred is then awaited on the UI scheduler
        /// before the session handler runs with SyncStarted, so it can decide whether a server
        /// session needs attention. The returned value is Failed.
        /// </summary>
        private async Task<SourceSyncerStatus> HandleException(Exception exception)
        {
            Status = SourceSyncerStatus.Failed;
            await TaskBasedDispatcher.DispatchAsync(ExceptionOccurred, new ExceptionArg(exception));
            await SourceSessionExceptionHandler.OnExceptionAsync(ServerSource, exception, SyncStarted, CancellationToken);
            return Status;
        }
        /// <summary>
        /// Example: with 5 + 5 done, adding START_SOURCE_SYNC gives 15, reported as 15 / 120 * 100
        /// = 12.5%.
        /// </summary>
        private void IncrementProgress(double increment)
        {
            ProgressCumulative += increment;
            OnProgressChangedEvent((ProgressCumulative / ProgressWeights.TOTAL) * 100);
        }
        /// <summary>
        /// Writes each parameter's DisplayValue in name order.
        /// </summary>
        public void LogParameters(IParametersProvider parametersProvider)
        {
            foreach (IParameter parameter in parametersProvider.GetParameters()
                .OrderBy(p => p.Name))
            {
                Logger.Info($"Using parameter '{parameter.Name}' = '{parameter.DisplayValue}'");
            }
        }
        /// <summary>
        /// Logs the client name, version and process bitness, plus the spreadsheet number handling,
        /// with a warning when the registry default could not be read.
        /// </summary>
        public void LogSystemSettings()
        {
            var name = SyncClientInfo.GetName();
            Logger.Info($"Sync client: {name} {SyncClientInfo.GetVersion()} {(Environment.Is64BitProcess ? "64-bit" : "32-bit")}");
            Logger.Info($"Spreadsheet number column handling: {DataSource.SpreadsheetNumberColumnHandling}");
            if (DataSource.WasUnableToReadSpreadsheetNumberColumnHandlingFromRegistry)
            {
                Logger.Warn($"{SyncClientInfo.GetName()} was unable to read the default spreadsheet number column handling from the Windows Registry.");
            }
        }
        /// <summary>
        /// In "SelectedOnly" run mode the enabled set is the data source's selected items; in any
        /// other mode it is the enabled subset of all client items.
        /// </summary>
        private void PopulateClientItems(IParametersProvider parametersProvider)
        {
            AllClientItems = DataSource.GetAllClientItems(parametersProvider).ToList();
            EnabledClientItems = DataSource.RunMode == "SelectedOnly" ? DataSource.GetAllSelectedClientItems(parametersProvider) : AllClientItems.EnabledItems();
        }

        /// <summary>
        /// Single throws unless exactly one server item has the same name, so every enabled
        /// real-time item must already exist on the server; StartAsync calls this only after
        /// RePopulateServerItemsAsync has picked up the items just created.
        /// </summary>
        private void PopulateEligibleItemsForSync()
        {
            EligibleClientItemsForSync = EnabledClientItems
                .Where(item => !item.IsRealTime ||
                    ServerItemsForCurrentSource.Single(si => si.Name == item.Name).Status != "Available")
                .ToList();
        }
        private void ThrowIfCancelled()
        {
            CancellationToken.ThrowIfCancellationRequested();
        }
        /// <summary>
        /// Looks up the tabular data item whose parameter-resolved output name equals the server
        /// item's name, syncs it with one retry if the service restarts, and counts the outcome.
        /// </summary>
        private async Task UpdateItemOnServerAsync(ItemDto item, IParametersProvider parametersProvider)
        {
            var allItems = DataSource.GetAllTabularDataItems().ToList();
            Dorlavex.Sync.Client.TabularDataItem dataItem = allItems
                .FirstOrDefault(di => di.GetOutputName(parametersProvider) == item.Name);

            EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"Syncing '{dataItem.GetOutputName(parametersProvider)}'.");
            ItemSyncer itemSyncer = CreateItemSyncer(item, dataItem, parametersProvider);
            // The same ItemSyncer instance is started again on retry.
            await ServiceRestartedRetryWrapper.DoWithOneRetryOnServiceRestart(
                () => itemSyncer.StartAsync(SyncApiClient, CancellationToken),
                $"Service has restarted. Retrying sync of '{dataItem.GetOutputName(parametersProvider)}'.");
            if (itemSyncer.Failed)
                ++FailedItems;
            else
                ++PassedItems;
            // The UPDATE_ITEMS share is split over every tabular data item, not only the synced
            // ones; with 4 items each sync adds 20 of 120, about 16.7%.
            IncrementProgress(ProgressWeights.UPDATE_ITEMS / allItems.Count);
        }
        /// <summary>
        /// Checks are applied in order, and the first one that matches wins: not enabled, missing
        /// on server (a failure), a view, unused while already Available, and not eligible
        /// (real-time). Everything else is synced. Under OnlySyncItemsBeingUsed, an unused item is
        /// still synced while its server status is not "Available".
        /// </summary>
        private async Task UpdateItemsOnServerAsync(IParametersProvider parametersProvider)
        {
            int itemIndex = 0;
            foreach (var item in AllClientItems)
            {
                ItemDto serverItem = ServerItemsForCurrentSource.SingleOrDefault(i => i.Name == item.Name);
                ThrowIfCancelled();
                // Sends the zero-based index, then increments it; the total is recounted on each
                // pass.
                OnCurrentItemIndexChangedEvent(itemIndex++, AllClientItems.Count());
                if (!EnabledClientItems.Any(i => i.Name == item.Name))
                {
                    var reason = DataSource.RunMode == "SelectedOnly" ? "unselected" : "disabled";
                    EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"The Item '{item.Name}' has been skipped due to it being {reason}.");
                }
                else if (serverItem == null)
                {
                    Logger.Error($"Item {item.Name} was not found on Server.");
                    ++FailedItems;
                }
                else if (serverItem.IsSplitView || serverItem.IsView)
                    EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"The Item '{serverItem.Name}' has been skipped due to a View having the same name.");
                else if (DataSource.OnlySyncItemsBeingUsed &&
                    !ServerItemsUsedByDatabases.Any(i => i.Name == serverItem.Name && i.SourceID == serverItem.SourceID)
                    && serverItem.Status == "Available")
                {
                    EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"The Item '{serverItem.Name}' has been skipped as it is not used by any database.");
                }
                else if (!EligibleClientItemsForSync.Any(i => i.Name == serverItem.Name))
                    EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"The Item '{serverItem.Name}' has been skipped due to it being a real time item with a successful batch run.");
                else
                {
                    await UpdateItemOnServerAsync(serverItem, parametersProvider);
                }
            }
            // A null index tells listeners that no item is current any more.
            OnCurrentItemIndexChangedEvent(null, AllClientItems.Count());
        }
        /// <summary>
        /// Asks the service to process the source, then polls every 3 seconds while
        /// IsWaitingForProcessingWithoutperation says it is still busy. The "Failed" check sits
        /// inside the loop, after each new fetch. ServerSource is replaced with the latest copy
        /// only after polling ends.
        /// </summary>
        private async Task ProcessSourceAsync()
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Processing source on service.");
            OnCurrentActionProgressIsIndeterminate();
            await SyncApiClient.ProcessSourceAsync(ServerSource);
            ThrowIfCancelled();
            var serverSource = await SyncApiClient.GetSourceAsync(ServerSource.ID);
            while (IsWaitingForProcessingWithoutperation(serverSource))
            {
                ThrowIfCancelled();
                await Task.Delay(TimeSpan.FromSeconds(3));
                serverSource = await SyncApiClient.GetSourceAsync(ServerSource.ID);
                if (serverSource.Status == "Failed")
                    throw new ServerSideProcessingException($"Processing for source '{ServerSource.Name}' failed.");
            }
            ServerSource = serverSource;
        }
        /// <summary>
        /// Queues the server records of eligible items, matched by name. When only used items are
        /// synced and none of the eligible ones is used, it reports this and returns without
        /// queueing anything.
        /// </summary>
        private async Task QueueItemsAsync()
        {
            ThrowIfCancelled();
            IEnumerable<string> eligibleClientItemNames = EligibleClientItemsForSync.Select(item => item.Name);
            IEnumerable<ItemDto> itemsToQueue;
            if (DataSource.OnlySyncItemsBeingUsed)
            {
                itemsToQueue = ServerItemsUsedByDatabases.Where(item => eligibleClientItemNames.Contains(item.Name));
                if (!itemsToQueue.Any())
                {
                    EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"None of the eligible enabled items are used by any database.");
                    return;
                }
            }
            else
            {
                itemsToQueue = ServerItemsForCurrentSource.Where(item => eligibleClientItemNames.Contains(item.Name));
            }
            await SyncApiClient.QueueItemsAsync(itemsToQueue);
        }
        /// <summary>
        /// Fetches the item list again after creation so that new items have server records for the
        /// eligibility and update steps.
        /// </summary>
        private async Task RePopulateServerItemsAsync()
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Checking existing items from service.");
            ServerItemsForCurrentSource = await SyncApiClient.GetItemsAsync(ServerSource);
            IncrementProgress(ProgressWeights.CHECKING_ITEMS);
        }
        private async Task StartSourceSyncAsync()
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Starting sync session on service.");
            await SyncApiClient.StartSourceSyncAsync(ServerSource, SyncClientInfo);
            IncrementProgress(ProgressWeights.START_SOURCE_SYNC);
        }
        private async Task SendSyncFileAsync(string syncFileXml, string syncFileName)
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Sending sync file to service.");
            await SyncApiClient.UploadSyncFileAsync(ServerSource, syncFileXml, syncFileName);
            IncrementProgress(ProgressWeights.SEND_SYNC_FILE);
        }
        /// <summary>
        /// Also fetches the items used by databases when OnlySyncItemsBeingUsed is set, which
        /// QueueItemsAsync and UpdateItemsOnServerAsync rely on.
        /// </summary>
        private async Task PopulateServerItemsAsync()
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Fetching existing items from service.");
            ServerItemsForCurrentSource = await SyncApiClient.GetItemsAsync(ServerSource);
            if (DataSource.OnlySyncItemsBeingUsed)
                ServerItemsUsedByDatabases = await SyncApiClient.GetItemsThatAreUsedAsync(ServerSource);
            IncrementProgress(ProgressWeights.GET_ITEMS);
        }
        /// <summary>
        /// Looks the source up by name and creates a "Standard" source when none exists. Both
        /// GET_SOURCE and CREATE_SOURCE are added whether or not a source was created, so this step
        /// always counts 10 of 120.
        /// </summary>
        private async Task PopulateServerSourceAsync(string dataSourceName)
        {
            ThrowIfCancelled();
            EventBusExtensions.NotifyCurrentActionChanged(EventBus, "Connecting to service.");
            var init = await SyncApiClient.GetSourceAsync(dataSourceName);
            ServerSource = init;
            IncrementProgress(ProgressWeights.GET_SOURCE);
            if (ServerSource == null)
            {
                EventBusExtensions.NotifyCurrentActionChanged(EventBus, $"Data source '{dataSourceName}' does not exist. Creating new data source.");
                var source = new SourceDto { Name = dataSourceName, Type = "Standard" };
                init = await SyncApiClient.CreateSourceAsync(source);
                ServerSource = init;
            }
            IncrementProgress(ProgressWeights.CREATE_SOURCE);
        }
        /// <summary>
        /// Name comparison only; an enabled item whose name already exists on the server is not
        /// new.
        /// </summary>
        private void PopulateNewItems()
        {
            NewItems = EnabledClientItems.Where(ci => !ServerItemsForCurrentSource.Select(si => si.Name).Contains(ci.Name)).ToList();
        }
        /// <summary>
        /// Empties the Current and Zips directories, or creates them if missing; the Logs directory
        /// is created when absent but its contents are kept.
        /// </summary>
        private void SetUpDirectories()
        {
            var directoriesToCheck = new List<string>
            {
                DataSource.CurrentDirectory,
                DataSource.ZipsDirectory,
            };
            foreach (string directoryPath in directoriesToCheck)
            {
                if (Directory.Exists(directoryPath))
                {
                    Utilities.DeleteDirectoryContents(new DirectoryInfo(directoryPath));
                }
                else
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }

            Directory.CreateDirectory(DataSource.LogsDirectory);
        }
        /// <summary>
        /// Previous and Diffs are removed entirely, while Current, Extract and Zips are emptied but
        /// left in place; Logs is not touched.
        /// </summary>
        private void TearDownDirectories()
        {
            DeletePreviousAndDiffsDirectories();
            var directoriesToCheck = new List<string>
            {
                DataSource.CurrentDirectory,
                DataSource.ExtractDirectory,
                DataSource.ZipsDirectory,
            };
            foreach (string directoryPath in directoriesToCheck)
            {
                if (Directory.Exists(directoryPath))
                {
                    Utilities.DeleteDirectoryContents(new DirectoryInfo(directoryPath));
                }
            }
        }
        /// <summary>
        /// Resets Status and SyncStarted, then creates the API client outside the retry wrapper, so
        /// a retry after a service restart reuses the same client.
        /// </summary>
        public async Task<SourceSyncerStatus> PrepareAsync(Uri serviceUrl, string serverSourceName)
        {
            Status = SourceSyncerStatus.Syncing;
            SyncStarted = false;
            try
            {
                LogSystemSettings();

                SyncApiClient = SyncApiClientFactory.CreateClient(serviceUrl, SessionServiceSourceConfig.ServiceUsername, SessionServiceSourceConfig.ServicePassword, SyncClientInfo, Logger, EventBus, CancellationToken);

                await ServiceRestartedRetryWrapper.DoWithOneRetryOnServiceRestart(async () =>
                {
                    // Resetting progress inside the retried block keeps a restarted attempt from
                    // adding its weights on top of the failed one's.
                    ProgressCumulative = 0;
                    OnProgressChangedEvent(ProgressCumulative);

                    await CompareVersionCompatibilityAsync();
                    await PopulateServerSourceAsync(serverSourceName);
                    await StartSourceSyncAsync();

                    // Set right after the server session starts, so that any later failure or
                    // cancellation knows there is a session to deal with.
                    SyncStarted = true;
                    // Any exception here is only logged, including a cancellation raised by
                    // SendSyncFileAsync; the cancellation check in PopulateServerItemsAsync then
                    // picks the cancellation up.
                    try
                    {
                        var syncFileName = Path.GetFileName(DataSource.FilePath);
                        Logger.Info($"Uploading sync file {syncFileName}");
                        await SendSyncFileAsync(DataSource.ToXML(), syncFileName);
                        Logger.Info($"Successfully uploaded sync file");
                    }
                    catch (Exception exception)
                    {
                        Logger.Error($"Ran into an error when attempting to send sync file to server. {exception.GetMessage(includeStackTrace: true)}");
                    }

                    await PopulateServerItemsAsync();
                }, "Service has restarted. Restarting sync of source.");
            }
            catch (OperationCanceledException)
            {
                // If reporting the cancellation fails, for example when the server cancel call
                // throws, that error is handled as a failure and Status becomes Failed.
                try
                {
                    await HandleCancelled();
                }
                catch (Exception exception) { await HandleException(exception); }
            }
            catch (Exception exception)
            {
                await HandleException(exception);
            }
            return Status;
        }

        /// <summary>
        /// Expects PrepareAsync to have succeeded. The item set-up runs inside one retry wrapper,
        /// while the per-item updates run outside it, because each item has its own retry.
        /// </summary>
        public async Task<SourceSyncerStatus> StartAsync(IParametersProvider parametersProvider)
        {
            try
            {
                ThrowIfCancelled();

                LogParameters(parametersProvider);

                OnCurrentActionProgressIsIndeterminate();
                // The source name is resolved through the parameters, including masked ones,
                // before the provider is built.
                HwmValueProvider = new HwmValueProvider(parametersProvider.ApplyParameters(SessionServiceSourceConfig.SourceName, includeMaskedParams: true), SyncApiClient, Logger);

                // Captures progress after PrepareAsync so that a retried block restarts from this
                // value instead of adding its weights twice.
                var progress = ProgressCumulative;

                await ServiceRestartedRetryWrapper.DoWithOneRetryOnServiceRestart(async () =>
                {
                    ProgressCumulative = progress;
                    OnProgressChangedEvent(ProgressCumulative);

                    // Refreshes the data source's children with the current parameters before any
                    // client items are read.
                    this.DataSource.UpdateChildren(this.Logger, parametersProvider);

                    PopulateClientItems(parametersProvider);
                    PopulateNewItems();
                    await CreateItemsNotOnServerAsync();
                    await RePopulateServerItemsAsync();
                    PopulateEligibleItemsForSync();
                    await QueueItemsAsync();

                }, "Service has restarted. Restarting sync of iteration.");

                await UpdateItemsOnServerAsync(parametersProvider);

                // Any failed item fails the whole phase; the exception carries both counts and
                // ends up in HandleException.
                if (FailedItems != 0)
                {
                    throw new ItemFailedException(FailedItems, PassedItems);
                }

            }
            catch (OperationCanceledException)
            {
                try
                {
                    await HandleCancelled();
                }
                catch (Exception exception) { await HandleException(exception); }
            }
            catch (Exception exception)
            {
                await HandleException(exception);
            }
            return Status;
        }
        /// <summary>
        /// Without WaitForProcessingCompletion, polling continues only while the status is exactly
        /// "Syncing"; with it, polling continues for any status in the shared SyncingStates set.
        /// </summary>
        private bool IsWaitingForProcessingWithoutperation(SourceDto source)
        {
            if (!DataSource.WaitForProcessingCompletion)
            {
                return source.Status == "Syncing";
            }
            else
            {
                return Constants.Sync.Constants.SourceStatuses.SyncingStates.Contains(source.Status);
            }
        }
        /// <summary>
        /// Processes and ends the session only when it started and nothing has failed or been
        /// cancelled. Saving the data source and posting log entries each sit in their own try
        /// block, so that a failure in one does not skip the others.
        /// </summary>
        public async Task<SourceSyncerStatus> CompleteAsync(IServiceLogsProvider serviceLogsProvider)
        {
            try
            {
                if (SyncStarted && Status == SourceSyncerStatus.Syncing)
                {
                    await ServiceRestartedRetryWrapper.DoWithOneRetryOnServiceRestart(ProcessSourceAsync, "Service has restarted. Restarting processing of source.");
                    await EndSourceSyncAsync();
                    OnCurrentActionProgressIsIndeterminate();
                }
            }
            catch (OperationCanceledException)
            {
                try
                {
                    await HandleCancelled();
                }
                catch (Exception exception) { await HandleException(exception); }
            }
            catch (Exception exception)
            {
                await HandleException(exception);
            }
            try
            {
                // Runs even after a failure or cancellation, so the local data source is always
                // written back.
                DataSourceFileIo.SaveToFile(DataSource);
            }
            catch (Exception exception)
            {
                await HandleException(exception);
            }
            try
            {
                if (SyncStarted)
                    await CreateLogEntriesAsync(serviceLogsProvider);
            }
            catch (Exception exception)
            {
                await HandleException(exception);
            }
            // Completed is raised only if no step above changed Status away from Syncing.
            if (Status == SourceSyncerStatus.Syncing)
                await HandleCompleted();
            return Status;
        }
        /// <summary>
        /// Completed is awaited, while the other events are dispatched without waiting.
        /// </summary>
        private async Task OnCompleted()
        {
            await TaskBasedDispatcher.DispatchAsync(Completed, null);
        }
        private void OnCancelled()
        {
            TaskBasedDispatcher.DispatchAndForget(Cancelled, null);
        }
        private void OnCurrentActionProgressChangedEvent(double percentage)
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentActionProgressChanged, new DoubleArg(percentage));
        }
        private void OnCurrentActionProgressIsIndeterminate()
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentActionProgressIsIndeterminate, null);
        }
        private void OnCurrentItemIndexChangedEvent(int? index, int? total)
        {
            TaskBasedDispatcher.DispatchAndForget(CurrentItemIndexChanged, new NullableIntPairArg((index, total)));
        }
        private void OnProgressChangedEvent(double percentage)
        {
            TaskBasedDispatcher.DispatchAndForget(ProgressChanged, new DoubleArg(percentage));
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Tears the directories down once. A failure is routed to HandleException and waited on
        /// synchronously through Result, which sets Status to Failed and raises ExceptionOccurred.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    TearDownDirectories();
                }
                catch (Exception exception)
                {
                    var result = HandleException(exception).Result;
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Deletes these two directories recursively, but only when they exist.
        /// </summary>
        private void DeletePreviousAndDiffsDirectories()
        {
            if (Directory.Exists(DataSource.PreviousDirectory))
            {
                Directory.Delete(DataSource.PreviousDirectory, true);
            }
            if (Directory.Exists(DataSource.DiffsDirectory))
            {
                Directory.Delete(DataSource.DiffsDirectory, true);
            }
        }
    }
}
