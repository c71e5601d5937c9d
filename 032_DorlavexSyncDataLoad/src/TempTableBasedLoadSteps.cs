/*
 * Builds step sequences for loads that are first staged in a temp table and then copied into the
 * persisted item table. Every method is an iterator, so steps are constructed, and conditions
 * evaluated, only as the caller enumerates them. A full load drops and rebuilds the item table
 * before bulk-copying into it. Incremental-by-key merges the temp table in, while
 * incremental-by-date purges the overlapping dates before a bulk insert. Snapshot stamps
 * SyncMoment on the temp rows, purges the current period, then bulk inserts.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.DataLoad.Item;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.ETL.SyncSources.Incrementals;
using Shared.EventBus;
using Shared.Sql;
using Shared.Sql.Connection;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad
{
    public static class TempTableBasedLoadSteps
    {
        /// <summary>
        /// This is a structured log template with the named placeholders itemName, elapsed, itemLog
        /// and status.
        /// </summary>
        public const string ABORT_DUE_TO_UNEXPECTED_STATUS_LOG_STRING = "Item {itemName} processing aborted in {elapsed} due {itemLog} is not in status {status}.";

        public static IEnumerable<IStep> CreateForFullLoad(IWrappedSqlConnection dbConnection,
            IPersistedTable itemTableDef, ITempTable tempTableDef)
        {
            // The item table is dropped first, so a full load discards every existing row and
            // recreates the table.
            yield return new DropTableStep(dbConnection, itemTableDef);
            // This runs before CreateItemTableStep and receives both table definitions, so it acts
            // before the item table exists again.
            yield return new OptimiseItemTableDefinitionStep(dbConnection, tempTableDef, itemTableDef);
            yield return new CreateItemTableStep(dbConnection, itemTableDef);
            yield return new AddSyncRowNumberColumnStep(dbConnection, itemTableDef);
            yield return new AlignIncrementalDataIndexStep(dbConnection, itemTableDef);
            yield return new UpdateItemDataActionStep(CreateBulkInsertIntoItemTableFromTempTableAction(dbConnection, tempTableDef, itemTableDef));
        }

        /// <summary>
        /// Trimming precedes index creation and validation, so both see the left-trimmed key
        /// values. The data is merged into the item table rather than bulk inserted.
        /// </summary>
        public static IEnumerable<IStep> CreateForIncrementalByKeyOrRealTime(IWrappedSqlConnection dbConnection,
            IItemEntity item, IncrementalByKeyOrRealTimeConfig incrementalByKeyOrRealTimeConfig,
            IPersistedTable itemTableDef, ITempTable tempTableDef, bool isIncrementalByKeyIndexingInUse)
        {
            yield return new TrimIncrementalKeyColumnsStep(dbConnection, item, tempTableDef);
            yield return new CreateIncrementalIndexOnTempStep(dbConnection, tempTableDef);
            yield return new ValidateIncrementalDataColumnValuesStep(dbConnection, incrementalByKeyOrRealTimeConfig, tempTableDef, isIncrementalByKeyIndexingInUse);
            // Real-time items skip OptimiseItemTableDefinitionStep and keep the existing item
            // table definition.
            if (!item.IsRealTime)
            {
                yield return new OptimiseItemTableDefinitionStep(dbConnection, tempTableDef, itemTableDef);
            }
            yield return new CreateItemTableStep(dbConnection, itemTableDef);
            yield return new UpdateColumnsForItemTableStep(dbConnection, itemTableDef);
            yield return new AddSyncRowNumberColumnStep(dbConnection, itemTableDef);
            // The duplicate-key check is yielded only when key indexing is not in use, mirroring
            // the sync API path.
            if (!isIncrementalByKeyIndexingInUse)
            {
                yield return new ValidateNoDuplicateValuesInItemTableByKeyStep(dbConnection, incrementalByKeyOrRealTimeConfig, itemTableDef);
            }
            yield return new AlignIncrementalDataIndexStep(dbConnection, itemTableDef);
            // The lambda defers the merge until the step runs, after all table preparation above.
            yield return new UpdateItemDataActionStep(() => Tables.TableUtilities.MergeTempTableIntoItemTable(item, tempTableDef, itemTableDef, dbConnection));
        }

        public static IEnumerable<IStep> CreateForIncrementalByDate(IWrappedSqlConnection dbConnection,
            IItemEntity item, IncrementalByDateConfig incrementalByDateConfig,
            IPersistedTable itemTableDef, ITempTable tempTableDef)
        {
            yield return new CreateIncrementalIndexOnTempStep(dbConnection, tempTableDef);
            yield return new ValidateIncrementalDataColumnValuesStep(dbConnection, incrementalByDateConfig, tempTableDef);
            yield return new OptimiseItemTableDefinitionStep(dbConnection, tempTableDef, itemTableDef);
            yield return new CreateItemTableStep(dbConnection, itemTableDef);
            yield return new UpdateColumnsForItemTableStep(dbConnection, itemTableDef);
            yield return new AddSyncRowNumberColumnStep(dbConnection, itemTableDef);
            // This uses the temp-table constructor, so the purge bound is the earliest
            // non-1900-01-01 date in the staged data. The purge must therefore run before the bulk
            // insert copies that data across.
            yield return new PurgeObsoleteDataForIncrementalByDateStep(dbConnection, item, tempTableDef, itemTableDef);
            yield return new AlignIncrementalDataIndexStep(dbConnection, itemTableDef);
            yield return new UpdateItemDataActionStep(CreateBulkInsertIntoItemTableFromTempTableAction(dbConnection, tempTableDef, itemTableDef));
        }

        public static IEnumerable<IStep> CreateForSnapshot(IWrappedSqlConnection dbConnection,
            IItemEntity item, IPersistedTable itemTableDef, ITempTable tempTableDef, 
            DateTime snapshotMoment, IEventBus eventBus, ISnapshotPeriodCalculator snapshotPeriodCalculator)
        {
            // This must precede the bulk insert so the copied rows carry snapshotMoment. The purge
            // step receives the same moment to compute the period it clears.
            yield return new SetSyncMomentValuesStep(dbConnection, tempTableDef, snapshotMoment);
            yield return new OptimiseItemTableDefinitionStep(dbConnection, tempTableDef, itemTableDef);
            yield return new CreateItemTableStep(dbConnection, itemTableDef);
            yield return new UpdateColumnsForItemTableStep(dbConnection, itemTableDef);
            yield return new AddSyncRowNumberColumnStep(dbConnection, itemTableDef);
            yield return new PurgeObsoleteDataForSnapshotStep(dbConnection, item, itemTableDef, snapshotMoment, eventBus, snapshotPeriodCalculator);
            yield return new AlignIncrementalDataIndexStep(dbConnection, itemTableDef);
            yield return new UpdateItemDataActionStep(CreateBulkInsertIntoItemTableFromTempTableAction(dbConnection, tempTableDef, itemTableDef));
        }

        /// <summary>
        /// This returns a closure, so the copy happens only when the UpdateItemDataActionStep runs,
        /// not when the sequence is built.
        /// </summary>
        private static Action CreateBulkInsertIntoItemTableFromTempTableAction(IWrappedSqlConnection dbConnection,
            ITempTable tempTableDef, IPersistedTable itemTableDef)
        {
            return () => BulkDbOperations.LoadTempTableIntoItemTable(dbConnection, tempTableDef, itemTableDef, false);
        }
    }
}
