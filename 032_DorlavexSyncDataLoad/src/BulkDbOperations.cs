/*
 * Moves rows into SQL Server tables in two ways. BulkInsert streams an in-memory DataTable
 * straight into a target table through a bulk copy. LoadTempTableIntoItemTable copies everything
 * already staged in a temp table into the persisted item table with one INSERT ... SELECT. Both
 * take table-level locks, and the temp-to-item copy trims the columns that TableUtilities picks
 * while keeping the insert and select lists aligned position by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using NLog;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// Utility class used for bulk database operations
    /// </summary>
    public static class BulkDbOperations
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Uses <see cref="SqlBulkCopy" /> to insert a datatable into a table.
        /// </summary>
        /// <param name="sqlConnection">The <see cref="IWrappedSqlConnection"/> on which to perform the bulk insert.</param>
        /// <param name="dataTable">The table of data that will be sent to the database and inserted.</param>
        /// <param name="tableDefinition">Schema and table name of target for bulk insert.</param>
        public static void BulkInsert(this IWrappedSqlConnection sqlConnection, DataTable dataTable, ITableDefinition tableDefinition)
        {
            // TableLock takes a bulk-update lock on the whole target instead of row locks.
            // FireTriggers makes the target's insert triggers run, which a bulk copy otherwise
            // skips.
            using (var bulkCopy = sqlConnection.CreateBulkCopy(SqlBulkCopyOptions.TableLock | SqlBulkCopyOptions.FireTriggers))
            {
                bulkCopy.SetDestinationTableName(tableDefinition.QuotedSchemaAndTableName);
                bulkCopy.SetTimeout(TimeSpan.FromMinutes(2));

                // Each source column maps to the target column of the same name, so the
                // DataTable's column order need not match the table. Every DataTable column must
                // exist in the target.
                foreach (DataColumn column in dataTable.Columns)
                {
                    bulkCopy.AddColumnMapping(column.ColumnName, column.ColumnName);
                }

                try
                {
                    bulkCopy.WriteToServer(dataTable);
                }
                catch (ThreadAbortException ex)
                {
                    Logger.Warn(ex, "ThreadAbortException thrown by SqlBulkCopy.");
                    // ResetAbort cancels the pending thread abort, and the rethrow then passes the
                    // same exception on to the caller.
                    System.Threading.Thread.ResetAbort();
                    throw;
                }
            }
        }

        public static void LoadTempTableIntoItemTable(
            IWrappedSqlConnection sqlConnection,
            ITempTable tempTableDef,
            IPersistedTable itemTableDef,
            bool includePartFileCol = false)
        {
            var sqlColumnNamesAndTypes = tempTableDef.DataColumns;
            List<string> tempTableColumnsToTrim = TableUtilities.GetColumnsToTrim(sqlColumnNamesAndTypes);

            // This list feeds the SELECT clause. Each column is quoted, and those returned by
            // GetColumnsToTrim are wrapped in LTRIM(RTRIM(...)) and aliased back to their own
            // name. For columns A and B with only B to trim, it reads A, LTRIM(RTRIM(B)) AS B,
            // each name in its quoted form.
            List<string> itemTableColumns = sqlColumnNamesAndTypes.Select(
                itemCol =>
                {
                    var columnName = itemCol.Item1.QuoteIdentifier();
                    if (!tempTableColumnsToTrim.Contains(itemCol.Item1))
                    {
                        return columnName;
                    }

                    // We can TRIM(column) as the temp table column is NVARCHAR
                    return $"LTRIM(RTRIM({columnName})) AS {columnName}";
                }).ToList();
            // This list feeds the INSERT column list and holds the same columns in the same order
            // as the select list, so each selected value lands in the column of the same name.
            List<string> tempTableColumns = tempTableDef.DataColumns.Select(c => c.Item1.QuoteIdentifier()).ToList();
            if (includePartFileCol)
            {
                // The part-file index column is appended to both lists at the same position, which
                // keeps them aligned.
                itemTableColumns.Add("DorlavexSyncPartFileIndex".QuoteIdentifier());
                tempTableColumns.Add("DorlavexSyncPartFileIndex".QuoteIdentifier());
            }

            string insertColumnList = string.Join(", ", tempTableColumns);
            string selectColumnList = string.Join(", ", itemTableColumns);
            // The command timeout comes from the shared sync setting, not the two minutes used for
            // the bulk copy.
            sqlConnection.ExecuteSqlCommand(
                $@"INSERT INTO {itemTableDef.QuotedSchemaAndTableName} WITH (TABLOCK) ({insertColumnList}) SELECT {selectColumnList} FROM tempdb.{tempTableDef.TableName.QuoteIdentifier()} WITH (TABLOCK) ",
                commandTimeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }
    }
}
