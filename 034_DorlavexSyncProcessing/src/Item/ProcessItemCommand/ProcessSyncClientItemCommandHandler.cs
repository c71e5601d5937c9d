/*
 * Processes one sync item by loading its uploaded part files into the database. Handle finds the
 * item or throws, then lists its parts for the requested version. Only if there are any parts does
 * it build session columns from them and a lazy reader per part, and then run PerformDataLoad.
 * That method starts a load session, validates incremental columns, attaches a snapshot moment for
 * snapshot loads, stages the readers in a temp table and then loads from the staged data. The
 * item's last-process time and parts version are set afterwards even when no parts exist.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Constants.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.InboundData;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using NLog;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public class ProcessSyncClientItemCommandHandler : ICommandHandler<ProcessSyncClientItemCommand>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ProcessSyncClientItemCommandHandler(
            IDbSet<EFItem> itemSet,
            DataCompressionType dataCompressionType,
            ISyncFeatureFlagRepository syncFeatureFlagRepository,
            ISnapshotMomentCalculator snapshotMomentCalculator,
            Lazy<IItemProcessingPartsProvider> lazyPartsProvider,
            ShortCircuitEvaluator shortCircuitEvaluator,
            IDataNormalizerFactory dataNormalizerFactory,
            IDataLoadService dataLoadService,
            DataLoadSessionFactory dataLoadSessionFactory)
        {
            ItemSet = itemSet;
            DataCompressionType = dataCompressionType;
            SyncFeatureFlagRepository = syncFeatureFlagRepository;
            SnapshotMomentCalculator = snapshotMomentCalculator;
            LazyPartsProvider = lazyPartsProvider;
            ShortCircuitEvaluator = shortCircuitEvaluator;
            DataNormalizerFactory = dataNormalizerFactory;
            DataLoadService = dataLoadService;
            DataLoadSessionFactory = dataLoadSessionFactory;
        }

        private IDbSet<EFItem> ItemSet { get; }
        
        private ISyncFeatureFlagRepository SyncFeatureFlagRepository { get; }

        private DataCompressionType DataCompressionType { get; }

        private ISnapshotMomentCalculator SnapshotMomentCalculator { get; }

        /// <summary>
        /// Lazy defers creating the parts provider until Value is first read; in Handle, ListParts
        /// forces it, and the same instance is then shared by the session columns provider and the
        /// readers.
        /// </summary>
        private Lazy<IItemProcessingPartsProvider> LazyPartsProvider { get; }

        private IDataNormalizerFactory DataNormalizerFactory { get; }

        private ShortCircuitEvaluator ShortCircuitEvaluator { get; }

        private IDataLoadService DataLoadService { get; }

        private DataLoadSessionFactory DataLoadSessionFactory { get; }

        public void Handle(ProcessSyncClientItemCommand command)
        {
            // Where parts version is not null, lookups will use provided value, where it is null, latest version will be used.
            long? partsVersion = command.PartsVersion;

            Logger.Info("About to start processing of item {itemID} for itemLog {itemLogID} against part file version {partFileVersion}.", command.ItemID, command.ItemLogID, partsVersion);

            // Captured before any loading, so LastSyncProcess records when processing began rather
            // than when it ended.
            DateTime processingStartTime = DateTime.UtcNow;
            var processingStopwatch = Stopwatch.StartNew();

            // Throws when no item has the command's ID, so nothing below runs for a missing item.
            var item = ItemSet.FindOrThrowNotFound<EFItem, ItemDto>(command.ItemID);

            // Get list of data parts to process
            IList<ItemPartMetadata> partsToLoad = LazyPartsProvider.Value.ListParts(item, partsVersion);

            // With zero parts no session is started and nothing is loaded, yet the timestamp and
            // version below are still updated.
            if (partsToLoad.Any())
            {
                // Session columns are read from the part files themselves and become the column
                // contract for every part reader.
                PartFileBasedSessionColumnsProvider sessionColumnsProvider = new PartFileBasedSessionColumnsProvider(item, partsVersion, LazyPartsProvider);
                var partCsvReadersCollection = new PartFileDataReadersCollection(item, partsToLoad, sessionColumnsProvider.ValidSessionColumns, LazyPartsProvider.Value, DataNormalizerFactory, partsVersion);

                PerformDataLoad(item, partsVersion, command.ItemLogID, sessionColumnsProvider, partCsvReadersCollection);
            }

            // Update last sync process date.
            item.LastSyncProcess = processingStartTime;

            // These lines only set entity properties; this handler does not save them itself.
            item.CurrentPartsVersion = partsVersion;

            Logger.Info("Item {itemID} {itemName} part file version {partFileVersion} processed in {elapsed}.", item.ID, item.Name, command.PartsVersion, processingStopwatch.Elapsed);
        }

        private void PerformDataLoad(IItemEntity item, long? partsVersion, Maybe<int> maybeItemLogID, ISessionColumnsProvider sessionColumnsProvider, PartFileDataReadersCollection partCsvReadersCollection)
        {
            // The session's LoadTypeConfig, decided here, is what tells snapshot loads apart
            // below.
            DataLoadSession dataLoadSession = DataLoadSessionFactory.StartSession(item, sessionColumnsProvider, SyncFeatureFlagRepository.Feature_IncrementalByKeyIndexing, DataCompressionType, false, maybeItemLogID);

            if (item.IsIncremental)
            {
                // Runs only for incremental items and before anything is staged, so a validation
                // error stops the load before the temp table is touched.
                TableUtilities.ValidateIncrementalDataColumns(item);
            }
            
            // Stage In Temp Table
            AbstractInboundData inboundData = new PartFileData(dataLoadSession, partCsvReadersCollection);

            // If we are dealing with a snapshot, attach the snapshot moment to our data load session
            if (dataLoadSession.LoadTypeConfig is SnapshotConfig)
            {
                // Snapshot moment: metadata with an UploadEndMoment uses that time, while missing
                // metadata or a null UploadEndMoment falls back to the current UTC time; the
                // calculator combines this with the item's SnapshotDayEnd.
                Maybe<IItemPartsMetadata> maybeItemMetadata = LazyPartsProvider.Value.GetItemPartsMetadata(item, partsVersion);
                var requestStartMoment = maybeItemMetadata.Map(m => m.UploadEndMoment).GetValueOrDefault() ?? DateTime.UtcNow;
                var moment = SnapshotMomentCalculator.CalculateMoment(
                    endMomentUtc: requestStartMoment,
                    snapShotDayEnd: item.SnapshotDayEnd);
                // Set before staging on the same session object that inboundData holds, so staging
                // and loading both see it.
                dataLoadSession.SnapshotMoment = moment;
            }

            // Staging must come before LoadFromStaged; the same short-circuit evaluator is passed
            // to both calls.
            DataLoadService.StageInTempTable(inboundData, ShortCircuitEvaluator);

            DataLoadService.LoadFromStaged(dataLoadSession, ShortCircuitEvaluator);
        }
    }
}
