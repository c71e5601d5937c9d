/*
 * Loads pipe-delimited flat files into SQL Server tables in the sync schema and builds UNION ALL
 * views over them. For each file, the header row gives column types and names, and a typed shell
 * table is created from it. The rows are then bulk-copied into an all-VARCHAR temporary table and
 * copied into the shell in row-number order. After that, a clustered primary key is added and the
 * temporary table is dropped. All steps share the one SyncConnection, which matters because local
 * temporary tables last only for the session that made them. Failures at each stage are rethrown
 * wrapped with the table, column or file involved.
 */
#pragma warning disable CC0022, CC0068
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CsvHelper;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.DataLoad.Item;
using Shared.Extensions;
using Shared.FileParsing;
using Shared.Sql.Connection;

namespace Dorlavex.Models
{
    public class DataTransfer
    {
        /// <summary>
        /// Only syncConnection, filePath and subdomain are kept. FilePath is a directory for the
        /// one-argument CreateSyncTables and a single file for the two-argument overload.
        /// </summary>
        public DataTransfer(SqlConnection syncConnection, SqlConnection masterConnection, string filePath, string subdomain)
        {
            SyncConnection = syncConnection;
            FilePath = filePath;
            Subdomain = subdomain;

            FailedItems = new Dictionary<string, Exception>();
        }

        /// <summary>
        /// Keyed by file name stem and kept for the life of the instance, so entries from earlier
        /// calls remain.
        /// </summary>
        private Dictionary<string, Exception> FailedItems { get; }
        private string FilePath { get; }
        private string Subdomain { get; }
        private SqlConnection SyncConnection { get; }

        /// <summary>
        /// Drops and recreates sync.viewName as a UNION ALL of the listed sync tables, so the
        /// tables need matching column counts and compatible types. An empty list fails at
        /// viewTables[0] and is reported as a view error.
        /// </summary>
        public void CreateSyncSplitView(List<string> viewTables, string viewName)
        {
            try
            {
                StringBuilder viewSql = null;
                using (var commandBuilder = new SqlCommandBuilder())
                {
                    var quotedViewName = commandBuilder.QuoteIdentifier(viewName);

                    // QuoteIdentifier brackets the name, e.g. Sales becomes [Sales]; inside the
                    // object_id literal, single quotes are also doubled. The go line makes
                    // ProcessSQLStatements run the drop and the create as separate batches, since
                    // CREATE VIEW must start its own batch.
                    viewSql = new StringBuilder($@"
                        if object_id('sync.{quotedViewName.Replace("'", "''")}') is not null
                        begin
                            drop view sync.{quotedViewName}
                        end
                        go

                        create view sync.{quotedViewName} as ");

                    if (viewTables.Count() > 1)
                    {
                        // Two tables A and B give select * from sync.[A]  union all select * from
                        // sync.[B] .
                        viewSql.AppendFormat(string.Join(" union all ", viewTables.Select(v => "select * from sync." + commandBuilder.QuoteIdentifier(v) + " ")));
                    }
                    else
                    {
                        viewSql.AppendFormat(" select * from sync.{0}", commandBuilder.QuoteIdentifier(viewTables[0]));
                    }
                }

                ProcessSQLStatements(viewSql.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception($"Error creating view {viewName}.\n{ex.GetMessage(true)}");
            }
        }

        /// <summary>
        /// Handles each file in the FilePath directory whose name has a .0 part before its final
        /// extension. For example, Sales.0.csv gives the stem Sales, which after
        /// RemoveSingleQuotesFromTableName is joined to dataSource with an underscore. The first
        /// failure is recorded in FailedItems and rethrown wrapped, which ends the loop.
        /// </summary>
        public Dictionary<string, Exception> CreateSyncTables(string dataSource)
        {
            var directory = new DirectoryInfo(FilePath);

            var csvFileNames = directory.GetFiles().Select(f => f.FullName).ToList();

            var currentFile = "";

            foreach (var csvFile in csvFileNames.Where(i => Path.GetExtension(Path.GetFileNameWithoutExtension(i)) == ".0"))
                try
                {
                    currentFile = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(csvFile));
                    var tableName = currentFile.RemoveSingleQuotesFromTableName();

                    var sqlTable = dataSource + "_" + tableName;
                    // ProcessFlatFile returns the escaped [sync].[...] name, which
                    // TransferToStaticSQLTable uses to find both the shell and its temporary
                    // table.
                    sqlTable = ProcessFlatFile(sqlTable, csvFile, "SyncRowNumber");

                    TransferToStaticSQLTable(sqlTable, "SyncRowNumber");
                }
                catch (Exception exception)
                {
                    FailedItems.Add(currentFile, exception);
                    throw new Exception($"Unable to create sync table for {csvFile}.\n{exception.GetMessage(true)}");
                }

            return FailedItems;
        }

        /// <summary>
        /// Loads the single file at FilePath into the table dataSource_dataItem, through the same
        /// steps as the directory overload.
        /// </summary>
        public void CreateSyncTables(string dataSource, string dataItem)
        {
            var fileName = Path.GetFileName(FilePath);

            try
            {
                string sqlTable = dataSource + "_" + dataItem;
                sqlTable = ProcessFlatFile(sqlTable, FilePath, "SyncRowNumber");

                TransferToStaticSQLTable(sqlTable, "SyncRowNumber");
            }
            catch (Exception exception)
            {
                throw new Exception($"Unable to create sync table for {fileName}.\n{exception.GetMessage(true)}");
            }
        }

        /// <summary>
        /// Each header cell may carry a type code and a colon: N:Amount gives type N and name
        /// Amount, and a cell without a colon gets type T. Only the first colon splits, so N:a:b
        /// keeps the name a:b. Names are cut to 128 characters, the SQL Server identifier limit,
        /// and made unique against truncatedColumnNames.
        /// </summary>
        private static void ConstructColumnHeaders(List<Column> tableColumns, List<string> truncatedColumnNames, string[] headerRow, string sqlTable)
        {
            foreach (var value in headerRow)
            {
                var parts = value.Split(new char[] { ':' }, 2);

                string type;
                string initialColumnName;

                if (parts.Length == 2)
                {
                    type = parts[0];
                    initialColumnName = parts[1];
                }
                else
                {
                    type = "T";
                    initialColumnName = parts[0];
                }

                var columnNumber = 1; // one when appending _1, etc
                var truncatedColumnName = initialColumnName;
                try
                {
                    // truncate column name to 128 chars
                    if (truncatedColumnName.Length > 128)
                    {
                        truncatedColumnName = initialColumnName.Substring(0, 128);
                    }

                    // check if already exists
                    while (truncatedColumnNames.Contains(truncatedColumnName))
                    {
                        // append number and truncate if required
                        var number = "_" + columnNumber;
                        // Each retry rebuilds from the original name, so three Amount headers
                        // become Amount, Amount_1 and Amount_2.
                        truncatedColumnName = initialColumnName + number;

                        if (truncatedColumnName.Length > 128)
                        {
                            // Long names lose characters to make room for the suffix, so a
                            // 130-character duplicate becomes its first 126 characters plus _1.
                            truncatedColumnName = initialColumnName.Substring(0, 128 - number.Length) + number;
                        }
                        columnNumber++;
                    }

                    truncatedColumnNames.Add(truncatedColumnName);
                    tableColumns.Add(new Column { Type = type, Name = truncatedColumnName });
                }
                catch (Exception exception)
                {
                    throw new Exception($"Error constructing header row for table {sqlTable} column {initialColumnName}.\n{exception.GetMessage(true)}");
                }
            }
        }

        /// <summary>
        /// Every DataColumn gets the default string type, matching the VARCHAR columns of the
        /// temporary table the rows are copied into.
        /// </summary>
        private DataTable CreateDataTableFromTableColumns(List<Column> tableColumns)
        {
            using (var dataTable = new DataTable())
            {
                foreach (var column in tableColumns)
                {
                    dataTable.Columns.Add(new DataColumn(column.Name));
                }

                return dataTable;
            }
        }

        /// <summary>
        /// Writes into dbo. plus the temporary table name on SyncConnection, with a table lock and
        /// triggers fired. No transaction is passed, and each call has a 120-second timeout.
        /// </summary>
        private void BulkInsert(string tempSQLTable, DataTable dataTable)
        {
            var destinationTableName = "dbo." + tempSQLTable;

            using (var bulkCopy = new SqlBulkCopy(
                         SyncConnection,
                         SqlBulkCopyOptions.TableLock | SqlBulkCopyOptions.FireTriggers,
                         null))
            {
                bulkCopy.BulkCopyTimeout = (int)TimeSpan.FromMinutes(2).TotalSeconds;
                bulkCopy.DestinationTableName = destinationTableName;

                try
                {
                    bulkCopy.WriteToServer(dataTable);
                }
                catch (ThreadAbortException)
                {
                    // Cancel the abort and report the unfinished batch as a failed insertion
                    Thread.ResetAbort();
                    throw new Exception($"Bulk insertion failed for {tempSQLTable}.\nThe write was aborted before the batch completed.");
                }
                catch (Exception exception)
                {
                    throw new Exception($"Bulk insertion failed for {tempSQLTable}.\n{exception.GetMessage(true)}");
                }
            }
        }

        /// <summary>
        /// CREATE TABLE needs at least one column, so the table is first created holding only the
        /// ID column. Each header column is then added as VARCHAR(8000), and the ID column is
        /// dropped, leaving only text columns. Closing brackets in names are doubled to keep the
        /// bracketed identifier intact.
        /// </summary>
        private void ConfigureDatabase(string sqlTableName, List<Column> tableColumns, string tableIDColumn)
        {
            try
            {
                // Any existing table of this name is dropped first, so reruns replace earlier
                // data.
                DropTable(sqlTableName);

                // Construct create table statement with primary key
                ProcessSQLStatements("CREATE TABLE " + sqlTableName + " (" + tableIDColumn + " INT IDENTITY(1,1) NOT NULL)");

                foreach (var column in tableColumns)
                {
                    ProcessSQLStatements("ALTER TABLE " + sqlTableName + " ADD [" + column.Name.Replace("]", "]]") + "] VARCHAR(8000)");
                }

                ProcessSQLStatements("ALTER TABLE " + sqlTableName + " DROP COLUMN " + tableIDColumn);
            }
            catch (Exception exception)
            {
                throw new Exception($"Error configuring database table {sqlTableName}.\n{exception.GetMessage(true)}");
            }
        }

        /// <summary>
        /// Columns whose type code maps to VARCHAR(8000) already have that type from
        /// ConfigureDatabase, so only the other types are altered.
        /// </summary>
        private void ConfigureDataType(string sqlTable, List<Column> tableColumns)
        {
            foreach (var column in tableColumns)
            {
                try
                {
                    var trasformedDataType = ColumnContractUtilities.TransformDataTypeToSQL(column.Type);
                    if (trasformedDataType != "VARCHAR(8000)")
                    {
                        ProcessSQLStatements("ALTER TABLE " + sqlTable + " ALTER COLUMN [" + column.Name.Replace("]", "]]") + "] " + trasformedDataType);
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception($"Error configuring data type for column {column.Name} in table {sqlTable}.\n{exception.GetMessage(true)}");
                }
            }
        }

        /// <summary>
        /// Builds the empty typed destination table, which receives its rows in
        /// TransferToStaticSQLTable.
        /// </summary>
        private void CreateDimensionTableShell(string sqlTable, List<Column> tableColumns, string tableIDColumn)
        {
            try
            {
                // Removes whitespace-only names from the caller's own list, so the temporary table
                // and the load use the reduced list too. ToList iterates a copy, which lets Remove
                // run inside the loop.
                foreach (var item in tableColumns.ToList())
                {
                    if (string.IsNullOrWhiteSpace(item.Name))
                    {
                        tableColumns.Remove(item);
                    }
                }

                sqlTable = sqlTable.Contains("#temp_")
                    ? "[" + sqlTable + "]"
                    : sqlTable;

                ConfigureDatabase(sqlTable, tableColumns, tableIDColumn);
                ConfigureDataType(sqlTable, tableColumns);

                // The ID column is added last as plain INT NOT NULL without identity, so its
                // values come from the temporary table's identity during the transfer.
                ProcessSQLStatements("ALTER TABLE " + sqlTable + " ADD " + tableIDColumn + " INT NOT NULL");
            }
            catch (Exception exception)
            {
                throw new Exception($"Error creating schema for table {sqlTable}.\n{exception.GetMessage(true)}");
            }
        }

        /// <summary>
        /// Local temporary tables live in tempdb, so OBJECT_ID finds them only by a tempdb.. name;
        /// for example, [#temp_x] is checked as tempdb..[#temp_x].
        /// </summary>
        private void DropTable(string sqlTableName)
        {
            if (sqlTableName.StartsWith("#", StringComparison.InvariantCultureIgnoreCase)
                || sqlTableName.StartsWith("[#", StringComparison.InvariantCultureIgnoreCase))
            {
                sqlTableName = "tempdb.." + sqlTableName;
            }

            ProcessSQLStatements("IF OBJECT_ID('" + sqlTableName.Replace("'", "''") + "') IS NOT NULL DROP TABLE " + sqlTableName);
        }

        /// <summary>
        /// Strips the [sync].[ prefix and keeps the closing bracket. With subdomain acme,
        /// [sync].[crm_Sales] gives [#acme_#temp_crm_Sales]; with no subdomain it gives
        /// [#temp_crm_Sales]. The leading # makes it a local temporary table.
        /// </summary>
        private string GenerateTempTableName(string sqlTable)
        {
            var strippedName = sqlTable.Replace("[sync].[", "");

            // Using true table name as the temptable name would leave users with errors if they were using the NEW/OLD run process at the same time.
            return (Subdomain != null ? "[#" + Subdomain.Replace("]", "]]") + "_#temp_" : "[#temp_") + strippedName;
        }

        /// <summary>
        /// Reads each part of the multi-part file in turn, passing whether the part is number 0 to
        /// the parser options, and flushes rows in buffers. For example, 10 columns give 350000
        /// rows per flush, while a column list of zero makes the division throw.
        /// </summary>
        private void PopulateDBTable(string filePath, string tempSQLTable, List<Column> tableColumns)
        {
            // 3500000 single character fields, 7000 10 character fields
            // 7000000 / max column count = buffer size. This should always keep within a +-70mb buffer range.
            var bufferSize = 7000000 / 2 / tableColumns.Count;
            // Filled by the parser's error callback. After the first error no more rows are
            // buffered, and reading stops once more than ten errors are collected. The part then
            // fails with the first ten messages, which also stops any later parts.
            var parsingErrors = new List<string>();

            foreach (var file in new MultiPartFile(filePath))
            {
                using (var dataTable = CreateDataTableFromTableColumns(tableColumns))
                {
                    foreach (var line in new DelimitedFile(file.CreateStreamReader, new DelimitedFileOptions("|", file.Number == 0), error => { parsingErrors.Add(error); }))
                    {
                        if (parsingErrors.Count == 0)
                        {
                            dataTable.Rows.Add(line.Fields.ToArray());

                            if (dataTable.Rows.Count >= bufferSize)
                            {
                                BulkInsert(tempSQLTable, dataTable);
                                dataTable.Clear();
                            }
                        }
                        else if (parsingErrors.Count > 10)
                        {
                            // Give up if we've accumulated too many errors in parsing.
                            break;
                        }
                    }

                    // The last partial buffer is written only when the part parsed without errors;
                    // rows flushed earlier stay in the temporary table.
                    if (dataTable.Rows.Count > 0 && parsingErrors.Count == 0)
                    {
                        BulkInsert(tempSQLTable, dataTable);
                        dataTable.Clear();
                    }
                }

                if (parsingErrors.Any())
                {
                    var exceptionMessage = String.Join("\n", parsingErrors.Take(10));
                    if (parsingErrors.Count > 10)
                    {
                        exceptionMessage += $"\nBad data in more than {10} rows.";
                    }
                    throw new Exception(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Creates and loads the table named by sqlTable. A #temp_ name then gets an identity ID
        /// column, which numbers the loaded rows; any other name instead has its columns converted
        /// to their SQL types.
        /// </summary>
        private void PreConfigureDatabase(string sqlTable, List<Column> tableColumns, string filePath, string tableIDColumn)
        {
            ConfigureDatabase(sqlTable, tableColumns, tableIDColumn);
            PopulateDBTable(filePath, sqlTable, tableColumns);
            if (sqlTable.Contains("#temp_"))
            {
                ProcessSQLStatements("ALTER TABLE " + sqlTable + " ADD " + tableIDColumn + " INT IDENTITY(1,1)");
            }
            else
            {
                ConfigureDataType(sqlTable, tableColumns);
            }
        }

        /// <summary>
        /// Reads only the header row with CsvHelper, using | as delimiter and double quotes for
        /// quoting; DelimitedFile reads the data rows later. Empty header cells are dropped, and
        /// the table becomes, e.g., [sync].[crm_Sales] with any ] doubled.
        /// </summary>
        private string ProcessFlatFile(string sqlTable, string filePath, string tableIDColumn)
        {
            using (var parser = new CsvParser(new StreamReader(filePath)))
            {
                var tableColumns = new List<Column>();
                var truncatedColumnNames = new List<string>();

                sqlTable = "[sync].[" + sqlTable.Replace("]", "]]") + "]";

                parser.Configuration.Delimiter = "|";
                parser.Configuration.Quote = '"';

                var headerRow = parser.Read().Where(c => !string.IsNullOrEmpty(c)).ToArray();
                ConstructColumnHeaders(tableColumns, truncatedColumnNames, headerRow, sqlTable);
                // The shell is built before the temporary table because it removes blank column
                // names from tableColumns, and the load uses that reduced list.
                CreateDimensionTableShell(sqlTable, tableColumns, tableIDColumn);
                var tempSQLTable = GenerateTempTableName(sqlTable);
                PreConfigureDatabase(tempSQLTable, tableColumns, filePath, tableIDColumn);
                return sqlTable;
            }
        }

        /// <summary>
        /// GO is a batch separator for client tools, not T-SQL, so the text is split on lines
        /// holding only GO, in any case, and each batch runs separately. Regex.Split also returns
        /// the captured line breaks as items, which the blank check skips.
        /// </summary>
        private void ProcessSQLStatements(string sqlCommand)
        {
            var allCommands = Regex.Split(sqlCommand, @"\n\s*GO\s*(\n|$)", RegexOptions.IgnoreCase);

            foreach (var command in allCommands)
            {
                if (command == null || command.Trim() == "") continue;
                SyncConnection.NonQueryBool(command);
            }
        }

        /// <summary>
        /// Recovers the unescaped name, e.g. [sync].[a]]b] gives a]b, to read the shell's column
        /// names from the sync schema, including the ID column. Inserting the VARCHAR data into
        /// typed columns converts each value, so bad values fail here. The clustered key is added
        /// after the ordered insert, and the temporary table is dropped only after both succeed.
        /// </summary>
        private void TransferToStaticSQLTable(string sqlTable, string tableIDColumn)
        {
            try
            {
                var tempSQLTable = GenerateTempTableName(sqlTable);
                const string syncPrefix = "[sync].[";
                var tableName = sqlTable.StartsWith(syncPrefix, StringComparison.Ordinal) && sqlTable.EndsWith("]", StringComparison.Ordinal)
                    ? sqlTable.Substring(syncPrefix.Length, sqlTable.Length - syncPrefix.Length - 1).Replace("]]", "]")
                    : sqlTable.Replace(syncPrefix, "").Replace("]", "");

                var tableNameNoHash = tableName.RemoveSingleQuotesFromTableName();

                var columnNames = new WrappedSqlConnection(SyncConnection).GetColumnNames(tableName, "sync");

                var columnNameList =
                    string.Join(",", columnNames.Select(col => "[" + col.Replace("]", "]]") + "]").ToList());

                var thisCommand = "INSERT INTO " + sqlTable + " WITH (TABLOCK) (" + columnNameList + ") SELECT " +
                                  columnNameList
                                  + " FROM tempdb." + tempSQLTable + " WITH (TABLOCK) ORDER BY " + tableIDColumn;

                ProcessSQLStatements(thisCommand);

                ProcessSQLStatements("ALTER TABLE " + sqlTable + " ADD CONSTRAINT [PK_" + tableNameNoHash.Replace("]", "]]") + "] PRIMARY KEY CLUSTERED (" + tableIDColumn + ")");
                DropTable(tempSQLTable);
            }
            catch (Exception exception)
            {
                throw new Exception($"Error during transfer of data from temp table to static table {sqlTable}.\n{exception.GetMessage(true)}");
            }
        }
    }
}
