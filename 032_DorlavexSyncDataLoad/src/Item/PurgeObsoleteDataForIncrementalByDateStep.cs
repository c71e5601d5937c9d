/*
 * Deletes rows from a persisted item table whose single incremental date column is at or after a
 * minimum date, clearing the overlap before incremental data is loaded. The minimum date comes
 * from one of two sources: it is passed to the constructor, or it is read from a temp table as the
 * earliest value other than 1900-01-01. Both public constructors chain to the private one, and
 * each sets only one of the two sources. If neither source yields a date, nothing is deleted.
 */
using System;
using System.Linq;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class PurgeObsoleteDataForIncrementalByDateStep : Step
    {
        public PurgeObsoleteDataForIncrementalByDateStep(IWrappedSqlConnection dbConnection, IItemEntity item, IPersistedTable persistedTable, DateTime inboundDataMinimumDate)
            : this(dbConnection, item, persistedTable)
        {
            SuppliedInboundDataMinimumDate = inboundDataMinimumDate;
        }

        public PurgeObsoleteDataForIncrementalByDateStep(IWrappedSqlConnection dbConnection, IItemEntity item, ITempTable tempTableDef, IPersistedTable persistedTable)
            : this(dbConnection, item, persistedTable)
        {
            TempTableDef = tempTableDef;
        }

        private PurgeObsoleteDataForIncrementalByDateStep(IWrappedSqlConnection dbConnection, IItemEntity item, IPersistedTable persistedTable)
        {
            DbConnection = dbConnection;
            Item = item;
            PersistedTable = persistedTable;
        }

        public override string Identifier { get { return "PurgeObsoleteDataForIncrementalByDateStep"; } }

        private IWrappedSqlConnection DbConnection { get; }
        private IItemEntity Item { get; }
        private ITempTable TempTableDef { get; }
        private IPersistedTable PersistedTable { get; }
        private DateTime? SuppliedInboundDataMinimumDate { get; }

        /// <summary>
        /// Single() throws unless the item reports exactly one incremental column, so this step
        /// suits only single-column date increments.
        /// </summary>
        private string QuotedIncrementalDataColumnName
            => Item.GetIncrementalDataColumnNamesAsEnumerable().Single().QuoteIdentifier();

        protected override void StepImplementation()
        {
            // A supplied date takes precedence, and the temp table is read only when none was
            // supplied; with neither set, the step does nothing.
            if (!SuppliedInboundDataMinimumDate.HasValue)
            {
                if (TempTableDef == null) { return; }

                // Rows equal to 1900-01-01 are excluded so that value never becomes the lower
                // bound, and ordering ascending with top 1 returns the smallest remaining date.
                var sql = "select top 1 " + QuotedIncrementalDataColumnName
                          + " from " + TempTableDef.QuotedSchemaAndTableName
                          + " where " + QuotedIncrementalDataColumnName + " != CONVERT(DATETIME, '1900-01-01 00:00:00')"
                          + " order by " + QuotedIncrementalDataColumnName;

                var minimumDateValue = DbConnection.StringOrDefault(sql, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
                // An empty temp table, or one holding only 1900-01-01 values, returns no row, so
                // nothing is purged.
                if (string.IsNullOrWhiteSpace(minimumDateValue)) { return; }

                PurgeObsoleteDataForIncremental(DateTime.Parse(minimumDateValue));
                return;
            }

            PurgeObsoleteDataForIncremental(SuppliedInboundDataMinimumDate.Value);
        }

        private void PurgeObsoleteDataForIncremental(DateTime minimumDate)
        {
            // The comparison is >=, so rows on the boundary instant itself are deleted along with
            // everything later.
            var command = "delete " + PersistedTable.QuotedSchemaAndTableName
                          + " where " + QuotedIncrementalDataColumnName + " >= cast('" + minimumDate.ToIso8601DateTimeString() + "' as datetime)";
            DbConnection.ExecuteSqlCommand(command, commandTimeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }
    }
}
