/*
 * Builds the ordered step lists for items loaded through the sync API, where a caller-supplied
 * action writes data into the item table. Each factory first ensures the item table and its
 * columns exist. A load-type-specific purge or validation comes next, then the update action, then
 * the sync row number column. The append, increment-by-date and snapshot lists end with
 * TrimRowsStep, which is given the row number high-water mark. Only the increment-by-key list
 * stages data into a temp table first.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.ETL.SyncSources.Incrementals;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using Dorlavex.Sync.Server.MappingExtensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad
{
    public static class SyncAPILoadSteps
    {
        /// <summary>
        /// Nothing is purged before the action runs, so new rows are added to the existing ones.
        /// </summary>
        public static IEnumerable<IStep> CreateForAppendData(WrappedSqlConnection dbConnection,
            IItemEntity item, IPersistedTable itemTableDef, Action updateItemDataAction, int syncRowNumHighWaterMark)
        {
            return new List<IStep>
            {
                new CreateItemTableStep(dbConnection, itemTableDef),
                new UpdateColumnsForItemTableStep(dbConnection, itemTableDef),
                new UpdateItemDataActionStep(updateItemDataAction),
                new AddSyncRowNumberColumnStep(dbConnection, itemTableDef),
                new TrimRowsStep(dbConnection, item, itemTableDef, syncRowNumHighWaterMark),
            };
        }

        /// <summary>
        /// The purge runs before the data action, so rows at or after inboundDataMinimumDate are
        /// deleted and then supplied again. The supplied-date constructor is used, so no temp table
        /// is read.
        /// </summary>
        public static IEnumerable<IStep> CreateForIncrementByDate(WrappedSqlConnection dbConnection,
            IItemEntity item, IPersistedTable itemTableDef, Action updateItemDataAction, int syncRowNumHighWaterMark, DateTime inboundDataMinimumDate)
        {
            return new List<IStep>
            {
                new CreateItemTableStep(dbConnection, itemTableDef),
                new UpdateColumnsForItemTableStep(dbConnection, itemTableDef),
                new PurgeObsoleteDataForIncrementalByDateStep(dbConnection, item, itemTableDef, inboundDataMinimumDate),
                new AlignIncrementalDataIndexStep(dbConnection, itemTableDef),
                new UpdateItemDataActionStep(updateItemDataAction),
                new AddSyncRowNumberColumnStep(dbConnection, itemTableDef),
                new TrimRowsStep(dbConnection, item, itemTableDef, syncRowNumHighWaterMark),
            };
        }

        /// <summary>
        /// Data is staged, key-trimmed and indexed in the temp table before the item table is
        /// touched. Unlike the other three lists, this one has no TrimRowsStep.
        /// </summary>
        public static IEnumerable<IStep> CreateForIncrementByKey(WrappedSqlConnection dbConnection,
            IItemEntity item, IPersistedTable itemTableDef, ITempTable tempTableDef,
            Action stagePartsAction, Action updateItemDataAction, bool isIncrementalByKeyIndexingInUse)
        {
            var steps = new List<IStep>
            {
                new DropTableStep(dbConnection, tempTableDef), // If previous processing timed out or otherwise aborted, remove that leftover temp table.
                new CreateTempTableStep(dbConnection, tempTableDef),
                new StageDataInTempTableStep(stagePartsAction),
                new TrimIncrementalKeyColumnsStep(dbConnection, item, tempTableDef),
                new CreateIncrementalIndexOnTempStep(dbConnection, tempTableDef),
                new CreateItemTableStep(dbConnection, itemTableDef),
                new UpdateColumnsForItemTableStep(dbConnection, itemTableDef),
            };

            // The duplicate-key check is added only when key indexing is not in use.
            if (!isIncrementalByKeyIndexingInUse)
            {
                var incrementalConfig = item.GetLoadTypeConfig() as IncrementalByKeyOrRealTimeConfig;
                steps.Add(new ValidateNoDuplicateValuesInItemTableByKeyStep(dbConnection, incrementalConfig, itemTableDef));
            }

            steps.AddRange(new List<IStep>
            {
                new AlignIncrementalDataIndexStep(dbConnection, itemTableDef),
                new UpdateItemDataActionStep(updateItemDataAction),
                new AddSyncRowNumberColumnStep(dbConnection, itemTableDef),
            });

            return steps;
        }

        /// <summary>
        /// This is an iterator, so steps are created lazily as the sequence is enumerated, and each
        /// enumeration builds fresh instances.
        /// </summary>
        public static IEnumerable<IStep> CreateForSnapshot(IWrappedSqlConnection dbConnection,
            IItemEntity item, IPersistedTable itemTableDef,
            Action updateItemDataAction, DateTime syncMoment, int syncRowNumHighWaterMark,
            IEventBus eventBus, SnapshotPeriodCalculator snapshotPeriodCalculator)
        {
            yield return new CreateItemTableStep(dbConnection, itemTableDef);
            yield return new UpdateColumnsForItemTableStep(dbConnection, itemTableDef);
            yield return new PurgeObsoleteDataForSnapshotStep(dbConnection, item, itemTableDef, syncMoment, eventBus, snapshotPeriodCalculator);
            yield return new UpdateItemDataActionStep(updateItemDataAction);
            yield return new AddSyncRowNumberColumnStep(dbConnection, itemTableDef);
            yield return new TrimRowsStep(dbConnection, item, itemTableDef, syncRowNumHighWaterMark);
        }
    }
}
