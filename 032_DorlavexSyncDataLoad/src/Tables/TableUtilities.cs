/*
 * Helpers for incremental sync of a table: checking key uniqueness, choosing text columns to trim,
 * validating an item's incremental columns, and merging a temp table into the item table. The
 * merge builds an UPDATE for key matches and an INSERT for rows with no match, both joined on the
 * item's incremental key columns. It runs them in that order inside a transaction, which it opens
 * only when the connection has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Shared.Extensions;
using Shared.Sql.Connection;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.DataLoad.Tables
{
    public static class TableUtilities
    {
        /// <summary>
        /// These aliases name the two tables in the merge SQL; the key-match clause below writes
        /// "tempTable." and "itemTable." literally, so both must change together.
        /// </summary>
        const string TEMP_TABLE_ALIAS = "tempTable";
        const string ITEM_TABLE_ALIAS = "itemTable";

        /// <summary>
        /// True when the key columns hold fewer distinct combinations than the table has rows.
        /// All rows are counted, including rows with NULL key values.
        /// The distinct query fails if no key columns are given.
        /// </summary>
        public static bool TableHasDuplicateValuesByKey(IWrappedDBConnection dbConnection, string quotedTableName, IEnumerable<string> incrementalColumnNames)
        {
            var selectUniqueValuesCountQuery = $@"SELECT COUNT(*) FROM (
    SELECT DISTINCT {string.Join(@",", incrementalColumnNames.Select(SqlExtensions.QuoteIdentifier))}
    FROM {quotedTableName}
) AS [UniqueValues]";

            var selectTableCountQuery = $@"SELECT COUNT(*) FROM {quotedTableName}";

            var countDistinct = dbConnection.Integer(selectUniqueValuesCountQuery, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
            var countTable = dbConnection.Integer(selectTableCountQuery, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());

            // For example, 10 rows with 8 distinct key combinations gives 8 < 10, so the result is
            // true; the two counts run as separate queries.
            return countDistinct < countTable;
        }

        public static List<string> GetColumnsToTrim(List<(string ColumnName, string DataType)> colDefs)
        {
            // The regex takes the type name before a numeric length, so "nvarchar(50)" yields
            // "nvarchar", and the column is kept if the text-type list contains that name. Types
            // such as "nvarchar(max)" or "int" do not match the pattern.
            return colDefs.Where
                (
                    c => Dorlavex.Constants.Sync.Constants.SQL_TEXT_TYPES.Contains(Regex.Match(c.DataType, @"^(.*)\(\d+\)").Groups[1].Value.ToString(), StringComparer.OrdinalIgnoreCase)
                )
                .Select(c => c.ColumnName)
                .ToList();
        }

        public static void ValidateIncrementalDataColumns(IItemEntity item)
        {
            // Only ByDate, ByKey and RealTime are checked; any other process type passes without
            // validation.
            switch (item.IncrementalProcessType)
            {
                case "ByDate":
                    ValidateIncrementalDataColumns_ByDate();
                    break;
                case "ByKey":
                case "RealTime":
                    ValidateIncrementalDataColumns_ByKey();
                    break;
            }

            return;

            void ValidateIncrementalDataColumns_ByDate()
            {
                var n = item.GetIncrementalDataColumnNamesAsEnumerable();
                // A ByDate item needs exactly one incremental column: more than one throws here,
                // and none makes Single throw.
                if (n.Count() > 1)
                {
                    throw new Exception(
                        $"Item '{item.Name}' has more than one incremental data column defined for a 'by date' incremental process.");
                }
                var incrementalDataColumnName = n.Single();

                // Names are compared with ordinal, case-sensitive string equality.
                if (item.Columns.Any(t => t.Name == incrementalDataColumnName) == false)
                {
                    throw new Exception($"Incremental data column '{incrementalDataColumnName}' for item '{item.Name}' does not exist.");
                }

                // Only the first letter of the column's type is checked, ignoring case, so any
                // type beginning with "D" or "d" passes.
                if (item.Columns.Single(r => r.Name == incrementalDataColumnName).Type.StartsWith(@"D", StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    throw new Exception($"Incremental data column '{incrementalDataColumnName}' for item '{item.Name}' is not a datetime column.");
                }
            }

            void ValidateIncrementalDataColumns_ByKey()
            {
                var incrementalKeyNames = item.GetIncrementalDataColumnNamesAsEnumerable();
                // ByKey and RealTime need at least one key column, and every key column must exist
                // on the item.
                if (!incrementalKeyNames.Any())
                {
                    throw new Exception($"Item '{item.Name}' does not have any incremental data columns defined for a 'by key' incremental process.");
                }

                foreach (var columnName in incrementalKeyNames)
                {
                    if (item.Columns.Any(i => i.Name == columnName) == false)
                    {
                        throw new Exception($"Incremental data column '{columnName}' for item '{item.Name}' does not exist.");
                    }
                }
            }
        }

        public static void MergeTempTableIntoItemTable(IItemEntity item, ITempTable tempTableDef, IPersistedTable itemTableDef, IWrappedDBConnection dbConnection)
        {
            // Synced columns come from the temp table's DataColumns, so for a TempTable the
            // SyncRowNumber column added only at creation is never copied.
            var allColumnNamesBeingSynced = tempTableDef.DataColumns.Select(c => c.ColumnName).ToArray();
            var incrementalKeyNames = item.GetIncrementalDataColumnNamesAsEnumerable().ToList();
            var columnsToTrim = GetColumnsToTrim(itemTableDef.DataColumns);
            var quotedItemTable = itemTableDef.QuotedSchemaAndTableName;
            var quotedTempTable = tempTableDef.QuotedSchemaAndTableName;

            // determine what incremental key columns have any nulls
            var columnContainsNullsDictionary = new Dictionary<string, bool>();
            // One query per key column checks the temp table only; the item table needs no check,
            // since a both-NULL match also requires a NULL in the temp table.
            foreach (var column in incrementalKeyNames)
            {
                columnContainsNullsDictionary[column] = dbConnection.Boolean($"SELECT CAST(IIF(EXISTS(SELECT 1 FROM {quotedTempTable} WHERE {column.QuoteIdentifier()} IS NULL ), 1, 0) AS BIT)");
            }

            // wraps comparisons of incremental key columns with NULL checks if there are NULLs in data
            string BuildMatchingIncrementalDataColumnsSql(string column)
            {
                var columnQuoted = column.QuoteIdentifier();
                var nonNullsComparison = $@"(tempTable.{columnQuoted} = itemTable.{columnQuoted})";
                var bothNullsComparison = $@"(tempTable.{columnQuoted} IS NULL AND itemTable.{columnQuoted} IS NULL)";

                // Plain equality never matches NULL to NULL, so a temp row with a NULL key would
                // find no item row and be inserted again; the OR branch lets NULL keys match. For
                // example, NULLs only in key B give "([A] equality) AND (([B] equality) OR (both
                // [B] NULL))".
                if (columnContainsNullsDictionary[column])
                {
                    return $@"({nonNullsComparison} OR {bothNullsComparison})";
                }

                return nonNullsComparison;
            }

            // Key conditions are joined with AND, so a row matches only when every key column
            // matches; an empty key list leaves the ON and WHERE clauses empty.
            var matchTablesClause = incrementalKeyNames.Select(BuildMatchingIncrementalDataColumnsSql).Join(" AND ");

            // A caller's open transaction is reused and left for the caller to commit; only a
            // transaction started here is committed here.
            var isExistingTransaction = dbConnection.IsExistingTransaction;
            if (!isExistingTransaction)
            {
                dbConnection.StartNewTransaction();
            }

            string UpdateStatementSql()
            {
                var updateClause = allColumnNamesBeingSynced.Select(column =>
                {
                    var columnQuoted = column.QuoteIdentifier();
                    // Trimming follows the item table's column types and is applied to values read
                    // from the temp table; other columns are copied as they are.
                    if (!columnsToTrim.Contains(column))
                    {
                        return $@"{columnQuoted} = tempTable.{columnQuoted}";
                    }
                    else
                    {
                        return $@"{columnQuoted} = LTRIM(RTRIM(tempTable.{columnQuoted}))";
                    }
                }).Join($@",{Environment.NewLine}");

                return new System.Text.StringBuilder()
                    .AppendLine($@"UPDATE {quotedItemTable}")
                    .AppendLine($@"SET {updateClause}")
                    .AppendLine($@"FROM {quotedTempTable} {TEMP_TABLE_ALIAS} INNER JOIN {quotedItemTable} {ITEM_TABLE_ALIAS}")
                    .AppendLine($@"ON {matchTablesClause}")
                    .ToString();
            }

            void UpdateItemTableFromTempTable()
            {
                dbConnection.ExecuteSqlCommand(UpdateStatementSql(), CancellationToken.None, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
            }

            string InsertIntoItemTableSql()
            {
                string allColumnNamesCommaSeparated = allColumnNamesBeingSynced
                    .Select(c => c.QuoteIdentifier()).Join(@",");

                var selectClause = allColumnNamesBeingSynced
                    .Select(column =>
                    {
                        var columnQuoted = column.QuoteIdentifier();
                        if (!columnsToTrim.Contains(column))
                        {
                            return $@"{TEMP_TABLE_ALIAS}.{columnQuoted}";
                        }
                        else
                        {
                            return $@"LTRIM(RTRIM({TEMP_TABLE_ALIAS}.{columnQuoted}))";
                        }
                    }).Join($@",{Environment.NewLine}");

                // The correlated NOT EXISTS inserts only temp rows with no key match in the item
                // table, using the same columns and trimming as the update.
                return new System.Text.StringBuilder()
                    .AppendLine($@"INSERT INTO {quotedItemTable}")
                    .AppendLine($@"({allColumnNamesCommaSeparated})")
                    .AppendLine($@"SELECT {selectClause}")
                    .AppendLine($@"FROM {quotedTempTable} {TEMP_TABLE_ALIAS}")
                    .AppendLine($@"WHERE NOT EXISTS")
                    .AppendLine($@"(SELECT 1 FROM")
                    .AppendLine($@"{quotedItemTable} {ITEM_TABLE_ALIAS}")
                    .AppendLine($@"WHERE {matchTablesClause})")
                    .ToString();
            }

            void InsertIntoItemTableFromTempTable()
            {
                dbConnection.ExecuteSqlCommand(InsertIntoItemTableSql(), CancellationToken.None, Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
            }

            // The update runs first, so rows inserted by the next step are not rewritten in the
            // same merge; each temp row either updates existing rows or is inserted.
            UpdateItemTableFromTempTable();
            InsertIntoItemTableFromTempTable();

            if (!isExistingTransaction)
            {
                dbConnection.CommitTransaction(false);
            }
        }
    }
}
