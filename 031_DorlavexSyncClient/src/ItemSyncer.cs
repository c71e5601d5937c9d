/*
 * Synchronises one tabular data item with the sync service. It patches changed item metadata on
 * the server, starts a server sync session, and generates parts. It then pushes each part through
 * a bounded three-stage pipeline: an MD5 comparison against the server's existing parts, zipping
 * of changed parts, and upload. After the pipeline, it deletes server parts no longer produced,
 * asks the server to process the item and polls until processing ends. StartAsync runs these steps
 * in a fixed order over shared instance state (ServerItem, ServerParts, ProcessedParts,
 * ProgressCumulative), and two shortcut checks can end a run early when nothing changed. Progress
 * is summed against fixed weights and raised on a supplied UI TaskScheduler, and error paths null
 * the item's MD5Hash so the next run does not skip it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.Events;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Client.PartGenerators;
using Dorlavex.Sync.Client.SyncApi;
using Dorlavex.Sync.Client.SyncApi.Exceptions;
using Shared.Logging.Logger;
using static Dorlavex.Sync.Client.ParametersProvider.IParametersProvider;
using Shared.Extensions;
using Shared.EventBus;


namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Holds the state of sync runs for a single data item. IsStarted persists across StartAsync
    /// calls on the same instance, so a repeated call reuses the server session started by the
    /// first.
    /// </summary>
    public class ItemSyncer
    {
        #region Constructors and Destructors

        /// <summary>
        /// Only stores dependencies; no server call happens until StartAsync. Passing false for
        /// updateDataItemMD5 leaves DataItem.MD5Hash untouched when a run completes, while the
        /// error paths in StartAsync still set it to null.
        /// </summary>
        public ItemSyncer(ItemDto serverItem,
                          IDataSource dataSource,
                          TabularDataItem dataItem,
                          IDataSourceFileIO dataSourceFileIO,
                          ILogger logger,
                          ParametersProvider.IParametersProvider parametersProvider,
                          IHwmValueProvider hwmValueProvider,
                          TaskScheduler uiTaskScheduler,
                          IEventBus eventBus,
                          bool updateDataItemMD5 = true)
        {
            DataSource = dataSource;
            DataItem = dataItem;
            ServerItem = serverItem;
            DataSourceFileIO = dataSourceFileIO;
            UITaskScheduler = uiTaskScheduler;
            Logger = logger;
            ParametersProvider = parametersProvider;
            HwmValueProvider = hwmValueProvider;
            EventBus = eventBus;

            UpdateMD5 = updateDataItemMD5;
            // A set SnapshotPeriod makes both shortcut methods return false, so snapshot items
            // always go through part checks and server-side processing.
            IsUsingSnapshots = dataItem.AsDorlavexSyncModelsItem(parametersProvider).SnapshotPeriod != null;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised via OnProgressChangedEvent on UITaskScheduler with a percentage, not on the
        /// thread doing the work.
        /// </summary>
        public event EventHandler<DoubleArg> ProgressChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only in OnExceptionAsync. Errors routed there are not rethrown by StartAsync, so
        /// callers read this after awaiting instead of catching.
        /// </summary>
        public bool Failed { get; private set; }

        /// <summary>
        /// When true, every part is uploaded regardless of server MD5s, and the unchanged-MD5
        /// shortcut is not taken.
        /// </summary>
        public bool IsNew { get; set; }

        public ParametersProvider.IParametersProvider ParametersProvider { get; }

        /// <summary>
        /// Filled only by the upload stage, and includes skipped parts as well as uploaded ones.
        /// </summary>
        public List<ItemPartMetadata> ProcessedParts { get; private set; }

        /// <summary>
        /// Running total in ProgressWeights units out of TOTAL (115), converted to a percentage
        /// only when an event is raised.
        /// </summary>
        public double ProgressCumulative { get; private set; }

        public DateTime StartDateTime { get; }

        private bool UpdateMD5 { get; }
        private IHwmValueProvider HwmValueProvider { get; }

        #endregion

        #region Properties

        /// <summary>
        /// The caller's token from StartAsync. ThrowIfCancelled checks this token, not the linked
        /// pipeline token, so a stage cancelling the linked source does not by itself make
        /// ThrowIfCancelled throw.
        /// </summary>
        private CancellationToken CancellationToken { get; set; }

        private TabularDataItem DataItem { get; }

        private IDataSource DataSource { get; }

        private IDataSourceFileIO DataSourceFileIO { get; }

        /// <summary>
        /// Set after the server accepts StartItemSyncAsync and never cleared.
        /// </summary>
        private bool IsStarted { get; set; }

        private bool IsUsingSnapshots { get; }

        /// <summary>
        /// Computed in UpdateServerItemAsync; when true, ShortcutServerSideProcessingAsync always
        /// proceeds to server processing.
        /// </summary>
        private bool ItemMetadataChanged { get; set; }

        private ILogger Logger { get; }

        /// <summary>
        /// Replaced by the PATCH response in UpdateServerItemAsync and by the last poll result in
        /// ProcessItemAsync; later calls send whichever version is current.
        /// </summary>
        private ItemDto ServerItem { get; set; }

        /// <summary>
        /// Null until PopulateServerPartsAsync runs, so the MD5 stage, the server-side shortcut and
        /// the delete step must all come after it.
        /// </summary>
        private IEnumerable<ItemPart> ServerParts { get; set; }

        private ISyncApiClient SyncApiClient { get; set; }

        private TaskScheduler UITaskScheduler { get; }

        private IEventBus EventBus { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Start <see cref="StartAsync"/>'s processing.
        /// </summary>
        public async Task StartAsync(ISyncApiClient syncApiClient, CancellationToken cancellationToken)
        {
            // Stored on the instance because the helper methods and the consumer tasks read these
            // instead of taking them as parameters.
            CancellationToken = cancellationToken;
            SyncApiClient = syncApiClient;

            // Reset per call so progress and the processed list describe only this run.
            ProgressCumulative = 0;

            ProcessedParts = new List<ItemPartMetadata>();

            // The finally block below disposes the part generator and queues before this provider
            // is disposed at the end of the using.
            using (InvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider =
                        new InvalidValuesLogFileStreamWriterProvider(Logger))
            {
                PartGeneratorFactory partGeneratorFactory =
                    new PartGeneratorFactory(DataSource, ParametersProvider, HwmValueProvider, Logger, invalidValuesLogFileStreamWriterProvider, EventBus);
                IPartGenerator partGenerator = null;

                BlockingCollection<PartQueueEntry> uploadQueue = null;
                BlockingCollection<PartQueueEntry> zipQueue = null;

                try
                {
                    // Rejected inside the try, so the general catch nulls MD5Hash and reports the
                    // failure instead of the exception reaching the caller.
                    if (DataItem is DorlavexDBTableDataItem)
                    {
                        throw new Exception("Dorlavex DB items are no longer supported.");
                    }

                    // Metadata is compared and patched first. The ItemMetadataChanged flag set
                    // here later decides whether server processing can be skipped.
                    await UpdateServerItemAsync();

                    // Because IsStarted is never reset, only the first StartAsync on an instance
                    // opens a server session.
                    if (!IsStarted)
                    {
                        await StartItemSyncAsync();
                    }

                    // must be done after syncApiClient.StartItemSyncAsync to get latest sequences for HWM columns
                    partGenerator = CreatePartGenerator(partGeneratorFactory);

                    // buffer loading the queue to a max of 2 parts ahead
                    uploadQueue = new BlockingCollection<PartQueueEntry>(2);
                    // With a bound of 2, Add blocks a producing stage once two entries are
                    // waiting, which caps how many part byte arrays sit between stages.
                    zipQueue = new BlockingCollection<PartQueueEntry>(2);

                    // Checked before server parts are fetched, so an unchanged item costs only the
                    // metadata check, the session start and the end call.
                    if (await ShortcutPartGenerationAsync(partGenerator))
                    {
                        return;
                    }

                    // must be loaded after server item so right ID can be used to get parts
                    await PopulateServerPartsAsync();

                    // The linked source lets any stage cancel the other stages and the generator
                    // without cancelling the caller's token, while caller cancellation still
                    // reaches the stages.
                    using (CancellationTokenSource linkedCancellationTokenSource =
                        CancellationTokenSource.CreateLinkedTokenSource(CancellationToken))
                    {
                        // Stages chain as generator queue to MD5 check, then zipQueue to zip, then
                        // uploadQueue to upload. Each stage calls CompleteAdding on its output
                        // after draining its input, which ends the next stage's loop.
                        Task md5CheckTask = ConsumeMd5CheckQueueAsync(partGenerator.Queue, zipQueue,
                            linkedCancellationTokenSource);
                        Task zipTask = ConsumeZipQueueAsync(zipQueue, uploadQueue, linkedCancellationTokenSource);
                        Task uploadTask =
                            ConsumeUploadQueueAsync(uploadQueue, partGenerator, linkedCancellationTokenSource);

                        // The consumers are already running, so parts flow through the stages
                        // while later parts are still being generated.
                        await partGenerator.GenerateParts(linkedCancellationTokenSource);

                        try
                        {
                            // WaitAll blocks this thread until all three stages end. A faulted
                            // stage surfaces as an AggregateException that is passed to
                            // ThrowFirstActualException. Stages that only saw cancellation swallow
                            // it and complete normally.
                            Task.WaitAll(md5CheckTask, zipTask, uploadTask);
                        }
                        catch (AggregateException ex)
                        {
                            ex.ThrowFirstActualException();
                        }
                    }

                    // Runs only after every part has gone through the pipeline, because any server
                    // index missing from ProcessedParts is deleted.
                    await DeleteExtraneousServerPartsAsync();

                    // Returns true when nothing changed; the session has then already been ended
                    // and the item cleaned up.
                    if (await ShortcutServerSideProcessingAsync(partGenerator))
                    {
                        return;
                    }

                    await ProcessItemAsync();

                    // Only this full path reports the generator's warning count; both shortcuts
                    // end the session with null.
                    await EndItemSyncAsync(partGenerator.WarningCount);

                    // MD5Hash is refreshed only after the server accepted the end call. Any
                    // earlier exception lands in a catch below that sets it to null.
                    CleanUp(partGenerator);

                    // real-time items scan the remote file and their HWM values can change without being detected as long as the file does not change
                    // snapshot and incremental items use sequence checks to determine changed parts and so get around that issue
                    if (DataItem is ICanBeRealTime realTimeDataItem && realTimeDataItem.IsRealTime)
                    {
                        // save data item so new hwm values persist
                        DataSourceFileIO.SaveItem(DataItem, DataSource.FilePath);
                    }
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is ServiceConnectionLostException)
                {
                    // ensure MD5Hash is null to make sure we always try this item folder again
                    DataItem.MD5Hash = null;

                    // Cancellation and a lost connection go back to the caller and are not
                    // reported as item failures, so Failed stays false.
                    throw;
                }
                catch (Exception ex) when (!(ex is ServiceRestartedException))
                {
                    // ensure MD5Hash is null to make sure we always try this item folder again
                    DataItem.MD5Hash = null;
                    // Other errors are reported and swallowed here, so StartAsync completes
                    // normally with Failed set. ServiceRestartedException matches neither filter
                    // and propagates with MD5Hash left as it was.
                    await OnExceptionAsync(ex);
                }
                finally
                {
                    // Each may still be null if the failure happened before it was created.
                    partGenerator?.Dispose();
                    uploadQueue?.Dispose();
                    zipQueue?.Dispose();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// On the unchanged-MD5 shortcut no parts are processed, so LastPartsCount becomes 0.
        /// IncrementProgressForPartProcessing later replaces that 0 with 10.
        /// </summary>
        private void CleanUp(IPartGenerator partGenerator)
        {
            UpdateDataItemMD5IfRequired(partGenerator);

            DataItem.LastPartsCount = ProcessedParts.Count;

            // ensure end result

            Finished();
        }

        /// <summary>
        /// First pipeline stage: decides per part whether it must be uploaded or can be skipped,
        /// using the server parts loaded before the pipeline started.
        /// </summary>
        private Task ConsumeMd5CheckQueueAsync(BlockingCollection<PartQueueEntry> partQueue,
                                               BlockingCollection<PartQueueEntry> outputQueue,
                                               CancellationTokenSource cancellationTokenSource)
        {
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // LongRunning suits a loop that blocks on the queue for the whole run.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Blocks until an entry arrives. The loop ends after the generator completes
                    // its queue, or throws OperationCanceledException when the linked token is
                    // cancelled.
                    foreach (PartQueueEntry queueEntry in partQueue.GetConsumingEnumerable(cancellationToken))
                    {
                        ThrowIfCancelled();

                        ItemPart clientPart = queueEntry.ItemPart;

                        // SingleOrDefault throws if two server parts share an index; that
                        // exception goes to the general catch, which cancels the pipeline.
                        ItemPart serverPart = ServerParts.SingleOrDefault(sp => sp.Index == clientPart.Index);

                        // Example: a server part at index 2 with MD5 "a" and a client part 2 with
                        // "b" is uploaded, while matching hashes give Skip. A missing server part
                        // or IsNew always gives Upload.
                        if (IsNew || serverPart == null || serverPart.Md5 != clientPart.Md5)
                        {
                            queueEntry.Action = PartQueueEntry.Actions.Upload;
                        }
                        else
                        {
                            queueEntry.Action = PartQueueEntry.Actions.Skip;
                        }

                        outputQueue.Add(queueEntry, cancellationToken);
                    }

                    // Without this, the zip stage would wait indefinitely for more entries.
                    outputQueue.CompleteAdding();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    // The failing stage cancels the linked source so the other stages and the
                    // generator stop, then rethrows so this task faults and WaitAll reports it.
                    // The other stages swallow the resulting cancellation, so only the originating
                    // error surfaces.
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Cancel();
                    }

                    throw;
                }
            },
                                cancellationToken,
                                TaskCreationOptions.LongRunning,
                                TaskScheduler.Current);
        }

        /// <summary>
        /// Last pipeline stage: posts columns, uploads or skips each part in order, and records it
        /// in ProcessedParts.
        /// </summary>
        private Task ConsumeUploadQueueAsync(BlockingCollection<PartQueueEntry> uploadQueue,
                                             IPartGenerator partGenerator,
                                             CancellationTokenSource cancellationTokenSource)
        {
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            // StartNew with an async lambda yields a Task of Task. Unwrap returns the inner task,
            // so WaitAll waits for the whole loop and not just its first await.
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    foreach (PartQueueEntry queueEntry in uploadQueue.GetConsumingEnumerable(cancellationToken))
                    {
                        ThrowIfCancelled();

                        ItemPart clientPart = queueEntry.ItemPart;

                        // Columns are posted once, when part 0 reaches this stage and before that
                        // part is uploaded or skipped.
                        if (clientPart.Index == 0)
                        {
                            await PostColumnsAsync(partGenerator.Columns);
                        }

                        switch (queueEntry.Action)
                        {
                            case PartQueueEntry.Actions.Upload:
                                await UploadPartAsync(clientPart);
                                break;
                            case PartQueueEntry.Actions.Skip:
                                SkipPart(clientPart);
                                break;
                        }

                        // Only this single stage writes to the list, so it is filled in part order
                        // without locking.
                        ProcessedParts.Add(clientPart);
                    }

                    // Sets the total to PRE_PARTS_PROCESSING + PROCESS_PARTS = 95 of 115 (about
                    // 82.6%), however many parts were seen.
                    ProgressCumulative = ProgressWeights.PRE_PARTS_PROCESSING;

                    // since we're in a separate Task, reporting progress needs to happen on the same thread
                    IncrementProgress(ProgressWeights.PROCESS_PARTS);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Cancel();
                    }
                    throw;
                }
            },
                                cancellationToken,
                                TaskCreationOptions.LongRunning,
                                TaskScheduler.Current).Unwrap();
        }

        /// <summary>
        /// Middle pipeline stage: compresses parts marked for upload and drops the content of
        /// skipped ones before passing each entry on.
        /// </summary>
        private Task ConsumeZipQueueAsync(BlockingCollection<PartQueueEntry> zipQueue,
                                          BlockingCollection<PartQueueEntry> outputQueue,
                                          CancellationTokenSource cancellationTokenSource)
        {
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            return Task.Factory.StartNew(() =>
                                         {
                                             try
                                             {
                                                 foreach (PartQueueEntry queueEntry in zipQueue.GetConsumingEnumerable(cancellationToken))
                                                 {
                                                     ThrowIfCancelled();

                                                     ItemPart clientPart = queueEntry.ItemPart;

                                                     // Action was set by the MD5 stage to Upload or Skip.
                                                     // Any other value faults this stage and cancels the
                                                     // pipeline.
                                                     switch (queueEntry.Action)
                                                     {
                                                         case PartQueueEntry.Actions.Upload:
                                                             ZipContent(queueEntry);
                                                             break;
                                                         case PartQueueEntry.Actions.Skip:
                                                             // Skipped parts are never uploaded, so their bytes
                                                             // need not stay in memory while they wait in
                                                             // uploadQueue.
                                                             queueEntry.ClearContent();
                                                             break;
                                                         default:
                                                             throw new InvalidOperationException(string.Format("Unknown {0}: {1}.",
                                                                                                 nameof(queueEntry.Action),
                                                                                                 queueEntry.Action));
                                                     }

                                                     outputQueue.Add(queueEntry, cancellationToken);
                                                 }

                                                 outputQueue.CompleteAdding();
                                             }
                                             catch (OperationCanceledException)
                                             {
                                             }
                                             catch (Exception)
                                             {
                                                 if (!cancellationTokenSource.IsCancellationRequested)
                                                 {
                                                     cancellationTokenSource.Cancel();
                                                 }

                                                 throw;
                                             }
                                         },
                                cancellationToken,
                                TaskCreationOptions.LongRunning,
                                TaskScheduler.Current);
        }

        /// <summary>
        /// Replaces the part's raw bytes with an in-memory zip archive holding one entry named
        /// PartFileName. Save writes the archive into the stream before ZipFile is disposed, and
        /// ToArray then copies the finished archive.
        /// </summary>
        private void ZipContent(PartQueueEntry queueEntry)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                ItemPart clientPart = queueEntry.ItemPart;
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.AddEntry(clientPart.PartFileName, clientPart.Bytes);
                    zip.Save(memoryStream);
                }

                clientPart.Bytes = memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Called only after the server session has started and ServerItem has been updated, so the
        /// generator receives the current item ID.
        /// </summary>
        private IPartGenerator CreatePartGenerator(PartGeneratorFactory partGeneratorFactory)
        {
            return partGeneratorFactory.CreateFor(DataItem, ServerItem.ID);
        }

        /// <summary>
        /// Forces 100% regardless of ProgressCumulative, since the weighted total of a full run
        /// reaches only 105 of 115.
        /// </summary>
        private void Finished()
        {
            OnProgressChangedEvent(100);
            EventBus.NotifyCurrentActionChanged("Item '" + DataItem.GetOutputName(ParametersProvider) + "' complete.");
        }

        /// <summary>
        /// Example: item name "Sales" and part index 0 give "Sales.0.zip"; the index is zero-based,
        /// unlike the numbers shown in status messages.
        /// </summary>
        private string GetCurrentPartZippedName(int partNumber)
        {
            return string.Format("{0}.{1}.zip", ServerItem.Name, partNumber);
        }

        /// <summary>
        /// Example: starting from 0, START_ITEM_SYNC adds 5, giving 5 / 115 * 100 ≈ 4.35%.
        /// </summary>
        private void IncrementProgress(double increment)
        {
            ProgressCumulative += increment;
            OnProgressChangedEvent(ProgressCumulative / ProgressWeights.TOTAL * 100);
        }

        /// <summary>
        /// If md5 hasn't changed, no need to build parts or interact with the service.
        /// </summary>
        private async Task<bool> ShortcutPartGenerationAsync(IPartGenerator partGenerator)
        {
            // All four must hold: the item is not new, the server copy is Available, it is not a
            // snapshot item, and the generator can hash its source.
            if (!IsNew &&
                ServerItem.Status == "Available" &&
                !IsUsingSnapshots &&
                partGenerator is IMd5Hashable md5Hashable)
            {
                // A null stored hash never matches. Items whose last run failed, or whose
                // generator could not hash, are therefore always regenerated.
                if (DataItem.MD5Hash != null && DataItem.MD5Hash == md5Hashable.GetItemsMD5Hash())
                {
                    EventBus.NotifyCurrentActionChanged("Item '" + DataItem.GetOutputName(ParametersProvider) + "' has not changed since last sync.");
                    // Counts the part-processing weight as done, so progress advances by the same
                    // amount as after processing all parts.
                    IncrementProgress(ProgressWeights.PROCESS_PARTS);
                    await EndItemSyncAsync();
                    CleanUp(partGenerator);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Even if all parts have not changed, if metadata has changed, we need to get the server-side re-processing done.
        /// If no parts have changed and no metadata, we can shortcut here.
        /// </summary>
        private async Task<bool> ShortcutServerSideProcessingAsync(IPartGenerator partGenerator)
        {
            // Changed metadata or snapshot items always need server processing, so no part
            // comparison is made.
            if (ItemMetadataChanged || IsUsingSnapshots)
            {
                return false;
            }

            // A part counts as changed when its index is absent on the server or its MD5 differs.
            // Example: server indexes 0–1, processed indexes 0–2, gives index 2 as changed. Single
            // throws if the server holds duplicate indexes.
            IEnumerable<ItemPartMetadata> changedParts = ProcessedParts.Where(cp => !ServerParts.Select(sp => sp.Index).Contains(cp.Index) ||
                                                                                     cp.Md5 != ServerParts.Single(sp => sp.Index == cp.Index).Md5);

            // A server item in any status other than Available is reprocessed even when no part
            // changed.
            if (ServerItem.Status == "Available" && !changedParts.Any())
            {
                EventBus.NotifyCurrentActionChanged("No parts have changed for item '" + DataItem.GetOutputName(ParametersProvider) + "' since last sync.");
                await EndItemSyncAsync();
                CleanUp(partGenerator);
                return true;
            }

            return false;
        }

        private void ThrowIfCancelled()
        {
            CancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Update the data item's MD5 hash.
        /// We use MD5Hash to skip a data item, so it should always reflect the ItemSyncer's ended state.
        /// </summary>
        private void UpdateDataItemMD5IfRequired(IPartGenerator partGenerator)
        {
            // When false, the stored hash is left as it was.
            if (UpdateMD5)
            {
                // A generator that cannot hash stores null, which prevents the unchanged-MD5
                // shortcut on the next run.
                DataItem.MD5Hash = partGenerator is IMd5Hashable md5Hashable ? md5Hashable.GetItemsMD5Hash() : null;
            }
        }

        private async Task UpdateServerItemAsync()
        {
            // Builds the local view of the item, which is compared field by field with the server
            // copy; any difference sets the flag.
            ItemDto DorlavexSyncItem = DataItem.AsDorlavexSyncModelsItem(ParametersProvider);
            ItemMetadataChanged = false;
            ItemMetadataChanged = ItemMetadataChanged || !DorlavexSyncItem.ClientMetadataJSON.Equals(ServerItem.ClientMetadataJSON);
            // SetEquals ignores order and duplicates, so column names {a, b} and {b, a} count as
            // unchanged.
            ItemMetadataChanged = ItemMetadataChanged || !DorlavexSyncItem.IncrementalDataColumnNames.SetEquals(ServerItem.IncrementalDataColumnNames);
            ItemMetadataChanged = ItemMetadataChanged || DorlavexSyncItem.IncrementalProcessType != ServerItem.IncrementalProcessType;
            ItemMetadataChanged = ItemMetadataChanged || DorlavexSyncItem.HwmColumn != ServerItem.HwmColumn;
            ItemMetadataChanged = ItemMetadataChanged || DorlavexSyncItem.SnapshotPeriod != ServerItem.SnapshotPeriod;
            // The conditional operator binds loosest, so the whole OR is its condition. A prior
            // change or differing HasValue gives true. Otherwise Value is read only when both have
            // values, and two nulls give false.
            ItemMetadataChanged = ItemMetadataChanged || DorlavexSyncItem.SnapshotDayEnd.HasValue != ServerItem.SnapshotDayEnd.HasValue ? true :
                DorlavexSyncItem.SnapshotDayEnd.HasValue ? DorlavexSyncItem.SnapshotDayEnd.Value != ServerItem.SnapshotDayEnd.Value : false;
            ItemMetadataChanged = ItemMetadataChanged || (DorlavexSyncItem.SnapshotRetentionDays != ServerItem.SnapshotRetentionDays);

            if (ItemMetadataChanged)
            {
                EventBus.NotifyCurrentActionChanged($"Updating item '{DataItem.GetOutputName(ParametersProvider)}' properties on the server.");
                // Only the compared fields are sent, and the server's response replaces
                // ServerItem.
                var updatedItem = await SyncApiClient.PatchItemAsync(ServerItem.ID,
                                           new
                                           {
                                               ClientMetadataJSON = DorlavexSyncItem.ClientMetadataJSON,
                                               IncrementalDataColumnNamesJSON = DorlavexSyncItem.IncrementalDataColumnNamesJSON,
                                               IncrementalProcessType = DorlavexSyncItem.IncrementalProcessType,
                                               HwmColumn = DorlavexSyncItem.HwmColumn,
                                               SnapshotPeriod = DorlavexSyncItem.SnapshotPeriod,
                                               SnapshotDayEnd = DorlavexSyncItem.SnapshotDayEnd,
                                               SnapshotRetentionDays = DorlavexSyncItem.SnapshotRetentionDays,
                                           });
                //Update server item to new so we can correctly track progress using ServerItem.LastPartsCount in PartGenerator
                ServerItem = updatedItem;
            }
        }
        #endregion

        /// <summary>
        /// Progress units reported as cumulative / TOTAL * 100. A full run reaches 105:
        /// START_ITEM_SYNC, GET_PARTS and POST_COLUMNS, a reset to PRE_PARTS_PROCESSING plus up to
        /// PROCESS_PARTS, then DELETE_EXTRA_PARTS and END_ITEM_SYNC.
        /// </summary>
        private static class ProgressWeights
        {
            #region Constants

            public const double TOTAL = 115.0;

            public const double POST_COLUMNS = 5;

            public const double GET_PARTS = 5;

            public const double START_ITEM_SYNC = 5;

            public const double PROCESS_PARTS = 80;

            public const double PRE_PARTS_PROCESSING = 15;

            public const double POST_PARTS_PROCESSING = 20;

            public const double DELETE_EXTRA_PARTS = 5;

            public const double END_ITEM_SYNC = 5;

            #endregion
        }

        #region Event Handling

        /// <summary>
        /// Records a failed run: sets Failed and logs it. Errors other than processing failures and
        /// lost connections are also reported to the service.
        /// </summary>
        private async Task OnExceptionAsync(Exception exception)
        {
            Failed = true;

            //Log without exception to avoid useless stack trace wider than log limit
            if (exception is ServerSideProcessingException || exception is ServiceConnectionLostException)
            {
                // These two types are logged by message only and are not sent to the service
                // through FailItemSyncAsync.
                Logger.Error("Sync failed for item '" + DataItem.GetOutputName(ParametersProvider) + "'." + Environment.NewLine + exception.GetMessage(true, true));
            }
            else
            {
                const string clientErrorMessage = "Client side error";
                const string serverErrorMessage = "Server side error";

                StringBuilder errorMessageBuilder = new StringBuilder();
                bool messageIsServerError = false;
                errorMessageBuilder.AppendLine("Sync failed for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");
                if (exception is HttpResponseException requestFailedException)
                {
                    // The leading digit of the numeric status decides the prefix. Example: 503
                    // gives "Server side error", while 404 gives "Client side error".
                    messageIsServerError = ((int)requestFailedException.StatusCode).ToString().StartsWith("5", StringComparison.Ordinal);
                    errorMessageBuilder.AppendLine(requestFailedException.Message);
                    errorMessageBuilder.AppendLine($"{(int)requestFailedException.StatusCode} {requestFailedException.StatusCode} {requestFailedException.ReasonPhrase}");
                    errorMessageBuilder.AppendLine(requestFailedException.ResponseContent);
                }
                else
                {
                    errorMessageBuilder.AppendLine(exception.GetMessage(true, true));
                }

                string messagePrefix = messageIsServerError ? serverErrorMessage : clientErrorMessage;
                Logger.Error(messagePrefix + Environment.NewLine + errorMessageBuilder);

                try
                {
                    // A cancellation check or API error inside FailItemSyncAsync ends in the catch
                    // below, so reporting never rethrows.
                    await FailItemSyncAsync(messagePrefix + ": " + exception.Message);
                }
                catch (Exception ex)
                {
                    //We don't handle failures here and they won't always need to be escalated, so just log and move on
                    Logger.Error("Unable to log failure for item '" + DataItem.GetOutputName(ParametersProvider) + "'." + Environment.NewLine + ex.GetMessage(true, true));
                }
            }
        }

        /// <summary>
        /// Queues the event on UITaskScheduler without waiting. CancellationToken.None lets
        /// progress still be delivered after the run's token is cancelled.
        /// </summary>
        private void OnProgressChangedEvent(double percentage)
        {
            /*
				Progress events need to be raised on the thread in which they are subscribed, e.g.
				from within another Task. In order to make that happen call StartNew on another Task
				with the TaskScheduler object - this makes the subscribed event get executed on the
				subscriber's thread.
			*/
            Task.Factory.StartNew(() => { ProgressChanged?.Invoke(this, new DoubleArg(percentage)); },
                                    CancellationToken.None,
                                    TaskCreationOptions.None,
                                    UITaskScheduler);
        }

        #endregion

        /// <summary>
        /// Example: server holds indexes 0–4 and this run processed 0–2, so parts 3 and 4 are
        /// deleted.
        /// </summary>
        private async Task DeleteExtraneousServerPartsAsync()
        {
            IEnumerable<ItemPart> extrasOnServer = ServerParts.Where(sp => !ProcessedParts.Select(cp => cp.Index).Contains(sp.Index));

            if (extrasOnServer.Any())
            {
                EventBus.NotifyCurrentActionChanged("Deleting extra parts for item '" + DataItem.GetOutputName(ParametersProvider) + "' on service.");
            }

            foreach (ItemPart serverPart in extrasOnServer)
            {
                ThrowIfCancelled();

                // IE: The client's generated parts have decreased since last sync
                await SyncApiClient.DeletePartAsync(serverPart);
            }

            IncrementProgress(ProgressWeights.DELETE_EXTRA_PARTS);
        }

        /// <summary>
        /// Shared by the full path and both shortcuts; the cancellation check runs before the
        /// server is told the session ended.
        /// </summary>
        private async Task EndItemSyncAsync(int? warningCount = null)
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged("Finalising sync for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");

            await SyncApiClient.EndItemSyncAsync(ServerItem, warningCount);

            IncrementProgress(ProgressWeights.END_ITEM_SYNC);
        }

        /// <summary>
        /// Sends the failure message against the current ServerItem.
        /// </summary>
        private async Task FailItemSyncAsync(string message)
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged("Item '" + DataItem.GetOutputName(ParametersProvider) + "' failed. Sending log to service.");

            await SyncApiClient.FailItemSyncAsync(ServerItem, message);
        }

        /// <summary>
        /// Example: LastPartsCount 4 and index 1 give min(1/4, 1/3) * 80 = 20. That is multiplied
        /// by 2 parts to make 40, so the total is 15 + 40 = 55 of 115 (about 47.8%).
        /// </summary>
        private void IncrementProgressForPartProcessing(ItemPart part)
        {
            // A count of 0 would make 1.0 / LastPartsCount infinite; this also rewrites the stored
            // count until CleanUp sets the real one.
            if (DataItem.LastPartsCount == 0)
            {
                // must be initialised with a value so that increment is greater than 0 at the start
                DataItem.LastPartsCount = 10;
            }

            double increment = Math.Min(1.0 / DataItem.LastPartsCount,
                                        1.0 / (part.Index + 2)) * ProgressWeights.PROCESS_PARTS; // first part should make up close to 50% of total

            // Resetting makes the value depend only on the part index, so repeated calls do not
            // accumulate, and earlier additions such as POST_COLUMNS are overwritten.
            ProgressCumulative = ProgressWeights.PRE_PARTS_PROCESSING;

            IncrementProgress((increment) * (part.Index + 1));
        }

        /// <summary>
        /// Must run after UpdateServerItemAsync so ServerItem carries the right ID, and before the
        /// pipeline reads ServerParts.
        /// </summary>
        private async Task PopulateServerPartsAsync()
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged("Fetching existing parts for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");

            // IE: Re-starting the sync will be far more performant if it has to look through less parts to check/upload
            // IE: The client's generated parts will not have changed since last sync (the source file will have changed but the resultant parts must be the same)
            ServerParts = await SyncApiClient.GetPartsAsync(ServerItem);

            IncrementProgress(ProgressWeights.GET_PARTS);
        }

        /// <summary>
        /// The Select overload passes each column and its position, so Sequence is zero-based.
        /// Example: columns [Id, Name] get sequences 0 and 1.
        /// </summary>
        private async Task PostColumnsAsync(IList<Column> columns)
        {
            var columnDtos = columns.Select((i, v) => new ColumnDto
            {
                ItemID = ServerItem.ID,
                Name = i.Name,
                Type = i.Type,
                Sequence = v
            });

            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged("Updating metadata for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");

            await SyncApiClient.PostColumnsAsync(ServerItem.ID, columnDtos);

            IncrementProgress(ProgressWeights.POST_COLUMNS);
        }

        /// <summary>
        /// Asks the server to process the uploaded parts, then polls until the status leaves
        /// Syncing, throwing if it becomes Failed.
        /// </summary>
        private async Task ProcessItemAsync()
        {
            ThrowIfCancelled();

            // IE: Instruction to the server to process parts into the data warehouse (this happens separately to the previous steps' processing)
            EventBus.NotifyCurrentActionChanged("Processing item '" + DataItem.GetOutputName(ParametersProvider) + "' on service.");
            await SyncApiClient.ProcessItemAsync(ServerItem);

            ThrowIfCancelled();

            ItemDto item = await SyncApiClient.GetItemAsync(ServerItem.ID);

            ThrowIfServerSideProcessingFailed(item);

            while (item.Status == "Syncing")
            {
                ThrowIfCancelled();

                // The delay does not take the token, so cancellation is noticed up to 3 seconds
                // later at the next ThrowIfCancelled.
                await Task.Delay(TimeSpan.FromSeconds(3));

                item = await SyncApiClient.GetItemAsync(ServerItem.ID);

                ThrowIfServerSideProcessingFailed(item);
            }

            // Keeps the last polled item, whatever non-Syncing status it reached, as the current
            // server item.
            ServerItem = item;
        }

        /// <summary>
        /// No server call is made for a skipped part; only status and progress advance.
        /// </summary>
        private void SkipPart(ItemPart part)
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged(string.Format("Part {0} for item '{1}' is unchanged from last sync.",
                                                part.Index + 1,
                                                DataItem.GetOutputName(ParametersProvider)));

            IncrementProgressForPartProcessing(part);
        }

        /// <summary>
        /// If the server call throws, IsStarted stays false and a later StartAsync tries again.
        /// </summary>
        private async Task StartItemSyncAsync()
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged("Starting sync session for item '" + DataItem.GetOutputName(ParametersProvider) + "'.");

            // IE: Starting (or re-starting) the processing lifecycle of this item on the server
            await SyncApiClient.StartItemSyncAsync(ServerItem);
            IsStarted = true;

            IncrementProgress(ProgressWeights.START_ITEM_SYNC);
        }

        /// <summary>
        /// Sends bytes already zipped by the zip stage. The message shows the part number from 1,
        /// while the zipped name uses the zero-based index.
        /// </summary>
        private async Task UploadPartAsync(ItemPart part)
        {
            ThrowIfCancelled();

            EventBus.NotifyCurrentActionChanged(string.Format("Uploading part {0} for item '{1}'.",
                                                part.Index + 1,
                                                DataItem.GetOutputName(ParametersProvider)));

            string currentPartZippedName = GetCurrentPartZippedName(part.Index);
            await SyncApiClient.UploadPartAsync(ServerItem,
                                                part,
                                                currentPartZippedName,
                                                part.Bytes);

            IncrementProgressForPartProcessing(part);
        }

        /// <summary>
        /// The message uses the instance's ServerItem name, not the name on the polled item passed
        /// in.
        /// </summary>
        private void ThrowIfServerSideProcessingFailed(ItemDto serverItem)
        {
            if (serverItem.Status == "Failed")
            {
                throw new ServerSideProcessingException("Processing for item '" + ServerItem.Name + "' failed.");
            }
        }
    }
}
