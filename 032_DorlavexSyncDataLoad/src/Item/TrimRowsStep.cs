/*
 * Strips leading and trailing spaces from the character-typed columns of an item with one UPDATE,
 * either across a whole table or, for a persisted table with a positive high-water mark, only on
 * rows at or above that sync row number.
 */
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.DataLoad.Tables;
using Dorlavex.Sync.Entities;
using Shared.Extensions;
using Shared.Sql.Connection;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class TrimRowsStep : Step
    {
        public TrimRowsStep(IWrappedSqlConnection dbConnection, IItemEntity item, ITableDefinition tableDefinition)
        {
            DbConnection = dbConnection;
            Item = item;
            TableDefinition = tableDefinition;
        }

        /// <summary>
        /// Only this constructor sets the high-water mark; the first leaves it at 0, so its update
        /// always covers the whole table.
        /// </summary>
        public TrimRowsStep(
            IWrappedSqlConnection dbConnection,
            IItemEntity item,
            IPersistedTable persistedTable,
            int syncRowNumHighWaterMark = 0) {
            DbConnection = dbConnection;
            Item = item;
            TableDefinition = persistedTable;
            SyncRowNumHighWaterMark = syncRowNumHighWaterMark;
        }

        public override string Identifier => "TrimRowsStep";

        private IWrappedSqlConnection DbConnection { get; }
        private IItemEntity Item { get; }
        private ITableDefinition TableDefinition { get; }
        private int SyncRowNumHighWaterMark { get; }

        protected override void StepImplementation()
        {
            // A column counts as character data when the first letter of its type is listed in
            // CharacterDataIdentifiers.
            var stringColumnsToTrim = Item.Columns.Where(c => Dorlavex.Constants.Sync.Constants.CharacterDataIdentifiers.Contains(c.Type.Substring(0, 1)));

            // With no such columns, no SQL is sent.
            if (!stringColumnsToTrim.Any()) return;

            var updateSql = GetTrimRowsSql(stringColumnsToTrim);

            DbConnection.ExecuteScript(updateSql, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }

        private string GetTrimRowsSql(IEnumerable<Column> columnsToTrim)
        {
            var sql = $"UPDATE {TableDefinition.QuotedSchemaAndTableName}"
                + $" SET {columnsToTrim.Select(c => $"{c.Name.QuoteIdentifier()} = ltrim(rtrim({c.Name.QuoteIdentifier()}))").Join(", ")}";

            // With a mark of 500 the filter keeps rows whose sync row number is 500 or more,
            // leaving earlier rows untouched.
            if (TableDefinition is IPersistedTable && SyncRowNumHighWaterMark > 0)
            {
                sql += $" WHERE {Dorlavex.Constants.Sync.Constants.SYNC_ROW_NUMBER_NAME} >= {SyncRowNumHighWaterMark}";
            }

            return sql;
        }
    }
}
