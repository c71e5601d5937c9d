/*
 * Runs one post-sync action as a staging load into a target sync item. It registers and starts a
 * target source and item through the sync API and has the post-sync action service create the
 * action's view. It then reads that view's columns, opens a data-load session on the matching
 * entity item, stages the view's rows into a temp table and loads them from there. The order
 * matters: the view must exist before its columns are read, and the item must be created before it
 * is looked up in the sync entities. The run ends the item, then processes the source and ends it.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.InboundData;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Sync.Processing.Source.PostSyncActions;
using Dorlavex.SharedModels.CustomActions;
using Dorlavex.SharedModels.Sync;
using Shared.Exceptions;
using Shared.Sql;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions
{
    public class StagingActionRunner : IStagingActionRunner 
    {
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private ISyncAPI SyncApi { get; }
        private IPostSyncActionService PostSyncActionService {  get; }
        private IDataLoadService DataLoadService { get; }
        private ISyncFeatureFlagRepository SyncFeatureFlagRepository { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private ISyncEntities SyncEntities { get; }
        private ISnapshotMomentCalculator SnapshotMomentCalculator { get; }
        private ISyncDataTypedColumnsProvider SyncDataTypedColumnsProvider { get; }
        private DataLoadSessionFactory DataLoadSessionFactory { get; }
        private IClock Clock { get; }

        public StagingActionRunner(
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            ISyncAPI syncApi,
            IPostSyncActionService postSyncActionService,
            IDataLoadService dataLoadService,
            ISyncFeatureFlagRepository syncFeatureFlagRepository,
            ISystemSettingRepository systemSettingRepository,
            ISyncEntities syncEntities,
            ISnapshotMomentCalculator snapshotMomentCalculator,
            ISyncDataTypedColumnsProvider syncDataTypedColumnsProvider,
            DataLoadSessionFactory dataLoadSessionFactory,
            IClock clock) 
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            SyncApi = syncApi;
            PostSyncActionService = postSyncActionService;
            DataLoadService = dataLoadService;
            SyncFeatureFlagRepository = syncFeatureFlagRepository;
            SystemSettingRepository = systemSettingRepository;
            SyncEntities = syncEntities;
            SnapshotMomentCalculator = snapshotMomentCalculator;
            SyncDataTypedColumnsProvider = syncDataTypedColumnsProvider;
            DataLoadSessionFactory = dataLoadSessionFactory;
            Clock = clock;
        }

        public void RunStagingAction(int sourceId, int actionId, string targetSourceName, string targetItemName, LoadTypeConfigDto loadTypeConfigDto) 
        {
            // The source and item are created before the view, so they already exist if view
            // creation fails below.
            SyncApi.Sources.Create(targetSourceName, "Staging");
            SyncApi.Items.CreateOrUpdateItem(targetSourceName, targetItemName, loadTypeConfigDto, "PostSyncAction");
           
            var viewCreateResult = PostSyncActionService.CreateViewForPostSyncAction(sourceId, actionId);
            if (viewCreateResult.IsFailure) 
            {
                // The error text decides the exception type: a message containing "could not be
                // found" becomes NotFoundException, and any other becomes BadRequestException.
                if (viewCreateResult.Error.Contains("could not be found"))
                {
                    throw new NotFoundException(viewCreateResult.Error);
                }
                else 
                {
                    throw new BadRequestException(viewCreateResult.Error);
                }
            }

            SyncApi.Sources.Start(targetSourceName);
            SyncApi.Items.Start(targetSourceName, targetItemName);

            // This time is taken once, after the item starts, and is the reference time for the
            // snapshot moment below.
            var itemSyncMoment = Clock.UtcNow;

            var itemLogShortCircuitEvaluator = new ItemLogShortCircuitEvaluator(SyncSqlConnectionFactory);
            // The view name is built from the action ID; for action 12 the columns provider and
            // DbViewData both read sync.StagingView_Script_12.
            var viewName = $"StagingView_Script_{actionId}";
            var sessionColumnsProvider = new DbObjectBasedSessionColumnsProvider((Identifier)"sync", (Identifier)viewName, SyncSqlConnectionFactory, SyncDataTypedColumnsProvider);

            // First throws InvalidOperationException when no entity has the given name.
            var efSource = SyncEntities.EFSources.First(source => source.Name == targetSourceName);
            var targetItem = efSource.Items.First(item => item.Name == targetItemName);
            var dataLoadSession = DataLoadSessionFactory.StartSession(
                targetItem,
                sessionColumnsProvider,
                SyncFeatureFlagRepository.Feature_IncrementalByKeyIndexing,
                SystemSettingRepository.DataCompressionType_SyncDBItemTables
            );

            // Only snapshot loads need a moment here; other load types leave SnapshotMoment as the
            // session set it.
            switch (dataLoadSession.LoadTypeConfig)
            {
                case SnapshotConfig snapshotConfig:
                    // If the config has a snapshot timezone, the moment comes from the config's
                    // day-end offset in that zone. Otherwise it falls back to the target item's
                    // own SnapshotDayEnd.
                    dataLoadSession.SnapshotMoment = snapshotConfig
                        .SnapshotTimezone
                        .Map(snapshotTz => SnapshotMomentCalculator.CalculateMoment(itemSyncMoment.UtcDateTime, snapshotConfig.SnapshotDayEndOffset, snapshotTz))
                        .GetValueOrDefault(() => SnapshotMomentCalculator.CalculateMoment(itemSyncMoment.UtcDateTime, targetItem.SnapshotDayEnd));
                    break;
            }
            

            var viewData = new DbViewData(dataLoadSession, (Identifier)"sync", (Identifier)viewName);
            // Staging and loading share one short-circuit evaluator, which is built on the same
            // connection factory as the columns provider.
            DataLoadService.StageInTempTable(viewData, itemLogShortCircuitEvaluator);
            DataLoadService.LoadFromStaged(dataLoadSession, itemLogShortCircuitEvaluator);


            // The source is processed only after the item has ended, and is closed last.
            SyncApi.Items.End(targetSourceName, targetItemName, 0);
            SyncApi.Sources.Process(targetSourceName);
            SyncApi.Sources.End(targetSourceName);
        }
    }
}
