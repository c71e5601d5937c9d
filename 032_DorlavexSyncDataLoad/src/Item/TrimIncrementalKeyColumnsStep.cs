/*
 * Left-trims the temp table's incremental key columns with a single UPDATE. The set of columns
 * comes from intersecting the item's incremental column names with the temp table's data columns,
 * then filtering through TableUtilities.GetColumnsToTrim. When nothing qualifies, no SQL is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class TrimIncrementalKeyColumnsStep : Step
    {
        public TrimIncrementalKeyColumnsStep(IWrappedSqlConnection dbConnection, IItemEntity item, ITempTable tempTable)
        {
            DbConnection = dbConnection;
            TempTable = tempTable;
            Item = item;
        }

        public override string Identifier { get { return "TrimIncrementalKeyColumnsStep"; } }

        private IWrappedSqlConnection DbConnection { get; }
        private ITempTable TempTable { get; }
        private IItemEntity Item { get; }

        protected override void StepImplementation()
        {
            var incrementalColumnNames = Item.GetIncrementalDataColumnNamesAsEnumerable().ToList();
            // Item1 of each data column tuple is matched against the incremental names, so only
            // key columns reach GetColumnsToTrim.
            var columnsToTrim = Tables.TableUtilities.GetColumnsToTrim(TempTable.DataColumns.Where(colDef => incrementalColumnNames.Contains(colDef.Item1)).ToList());

            // With no eligible columns, the step ends without touching the database.
            if (!columnsToTrim.Any()) { return; }

            var sqlTrimRows = GetTrimRowsSql(columnsToTrim);
            DbConnection.ExecuteScript(sqlTrimRows, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }

        private string GetTrimRowsSql(List<string> columnsToTrim)
        {
            // Columns A and B produce "quoted A = LTRIM(quoted A), quoted B = LTRIM(quoted B)".
            // Only leading spaces are removed, and since there is no WHERE clause, every row is
            // updated.
            var setColumns = columnsToTrim.Select(name => name.QuoteIdentifier() + " = LTRIM(" + name.QuoteIdentifier() + ")").Join(", ");
            return "UPDATE " + TempTable.QuotedSchemaAndTableName + " SET " + setColumns;
        }
    }
}
