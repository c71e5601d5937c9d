/*
 * Clears the current snapshot period from a persisted item table before new snapshot rows are
 * loaded, and optionally drops rows older than a retention window. The period start comes from
 * ISnapshotPeriodCalculator, using the item's SnapshotPeriod and the processing start time. One
 * WHERE fragment serves both an existence check and the delete, so both act on the same rows. When
 * no such rows exist, SyncSnapshotUpdatedEvent is published first. The delete then runs, followed
 * by a retention delete only when SnapshotRetentionDays is positive.
 */
using System;
using System.Data.Common;
using Dorlavex.Sync.DataLoad.Events;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class PurgeObsoleteDataForSnapshotStep : Step
    {
        public PurgeObsoleteDataForSnapshotStep(IWrappedDBConnection dbConnection, IItemEntity item, IPersistedTable persistedTable,
            DateTime startOfProcessing, IEventBus eventBus, ISnapshotPeriodCalculator snapshotPeriodCalculator)
        {
            DbConnection = dbConnection;
            Item = item;
            PersistedTable = persistedTable;
            StartOfProcessing = startOfProcessing;
            EventBus = eventBus;
            SnapshotPeriodCalculator = snapshotPeriodCalculator;
        }

        public override string Identifier { get { return "PurgeObsoleteDataForSnapshotStep"; } }

        private IWrappedDBConnection DbConnection { get; }
        private IItemEntity Item { get; }
        private IPersistedTable PersistedTable { get; }
        private ISnapshotPeriodCalculator SnapshotPeriodCalculator { get; }
        private DateTime StartOfProcessing { get; }
        private IEventBus EventBus { get; }

        protected override void StepImplementation()
        {
            var syncMomentColQuotedName = "SyncMoment".QuoteIdentifier();

            var minimumDate = SnapshotPeriodCalculator.GetStartOfPeriod(Item.SnapshotPeriod, StartOfProcessing);
            // None comes from an unrecognised period name, or from a custom period type that has
            // no range covering StartOfProcessing; the step then fails instead of guessing a
            // bound.
            if (minimumDate.HasNoValue)
            {
                throw new InvalidOperationException($"Snapshot period '{Item.SnapshotPeriod}' does not have a period covering the sync processing time ({StartOfProcessing:O}).");
            }
            var isoMinimumDate = minimumDate.GetValueOrThrow().ToIso8601DateTimeString();

            // This holds the table name plus the filter, so it can be prefixed with either "select
            // top 1 1 from" or "delete". Rows with a null SyncMoment match as well and are removed
            // with the current period.
            var minimumDateExistsSql =
                PersistedTable.QuotedSchemaAndTableName
                + " where " + syncMomentColQuotedName + " is null or " + syncMomentColQuotedName
                + " >= cast('" + isoMinimumDate + "' as datetime)";

            // The result is 1 when at least one matching row exists and 0 otherwise, because
            // isnull maps the empty subquery to 0.
            var minimumDateExistsScript =
                "select isnull((select top 1 1 from " + minimumDateExistsSql + "),0)";

            // The event fires only when the table holds no rows for the current period and no null
            // SyncMoment rows.
            if (DbConnection.Integer(minimumDateExistsScript, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout()) != 1)
            {
                EventBus.Notify(new SyncSnapshotUpdatedEvent());
            }

            var deleteMinimumDateSql = "delete " + minimumDateExistsSql;
            DbConnection.ExecuteSqlCommand(deleteMinimumDateSql, commandTimeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());

            // A zero or negative SnapshotRetentionDays disables the retention purge completely.
            if (Item.SnapshotRetentionDays > 0)
            {
                var deleteRetentionSql = GetDeleteDataOutsideRetentionSql(Item, PersistedTable, StartOfProcessing);
                DbConnection.ExecuteSqlCommand(deleteRetentionSql, commandTimeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
            }
        }

        private static string GetDeleteDataOutsideRetentionSql(IItemEntity item, IPersistedTable itemTableDef, DateTime dateTimeNow)
        {
            var syncMomentColQuotedName = "SyncMoment".QuoteIdentifier();
            // The cutoff is measured from the processing time, not from the period start. For
            // example, 30 retention days removes rows whose SyncMoment is strictly earlier than 30
            // days before StartOfProcessing.
            var retentionDate = dateTimeNow.AddDays(-Convert.ToDouble(item.SnapshotRetentionDays));
            return "delete " + itemTableDef.QuotedSchemaAndTableName
                             + " where " + syncMomentColQuotedName + " < cast('" + retentionDate.ToIso8601DateTimeString()+ "' as datetime)";
        }
    }
}
