using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item
{
    /// <summary>
    /// Brings the persisted table's columns in line with the latest load: adds columns it lacks,
    /// drops NOT NULL, and converts types that differ.
    /// </summary>
    internal class UpdateColumnsForItemTableStep : Step
    {
        public UpdateColumnsForItemTableStep(IWrappedSqlConnection dbConnection, IPersistedTable persistedTable)
        {
            DbConnection = dbConnection;
            PersistedTable = persistedTable;
        }

        public override string Identifier => "UpdateColumnsForItemTableStep";

        private IWrappedSqlConnection DbConnection { get; }
        private IPersistedTable PersistedTable { get; }

        protected override void StepImplementation()
        {
            // Columns are added before types are read back, so new columns are already present
            // when types are compared.
            AddNewColumnsToItemTable();
            UpdateDataTypesForItemTableColumns();

        }

        private void AddNewColumnsToItemTable()
        {
            var tableColumns = PersistedTable.GetExistingTableColumns(DbConnection);

            // Column names match case-insensitively, so a load column differing only in case is
            // not added again.
            var newColumns = PersistedTable.DataColumns
                .Where(dc => !tableColumns.Select(tc => tc.ColumnName).Contains(dc.ColumnName, System.StringComparison.OrdinalIgnoreCase)).ToList();

            if (newColumns.Any())
            {
                DbConnection.GetUnderlyingConnection().AddColumnsToTable(PersistedTable.TableName, newColumns, "sync");
            }
        }

        private void UpdateDataTypesForItemTableColumns()
        {
            var existingTableColumns = DbConnection.GetColumnNamesWithType(PersistedTable.TableName, PersistedTable.Schema);

            var quotedSchemaAndTableName = PersistedTable.QuotedSchemaAndTableName;

            // SyncRowNumber is left NOT NULL; every other non-nullable column is relaxed before
            // any type change.
            foreach (var (name, dataType, isNullable) in existingTableColumns)
            {
                var nameWithQuotes = name.QuoteIdentifier();
                if (!isNullable && name != "SyncRowNumber") {
                    // first, remove any NOT NULL columns that may have been set on the destination table.
                    // this is particularly important for the "sync sql transformation", which ran earlier (prior to the first implementation of this step)
                    //   and turned columns NOT NULL, however columns that are not present in subsequent data loads would cause issue with insert.
                    // (it's also important when the data is partially loaded, where a fall-over mechanism will drop the temp table and attempt #2 will pick up where #1 left off)
                    var removeNotNullConstraintsSql = $"alter table {quotedSchemaAndTableName} alter column {nameWithQuotes} {dataType} NULL";
                    DbConnection.ExecuteSqlCommand(removeNotNullConstraintsSql, timeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
                }

                // Columns in the table but absent from the load are kept as they are, only relaxed
                // to NULL.
                var matchingColumns = PersistedTable.DataColumns.Where(tc => tc.ColumnName.Equals(name, System.StringComparison.OrdinalIgnoreCase));

                if (matchingColumns.Any())
                {
                    var dataColumnType = matchingColumns.First().DbDataType;
                    // Whitespace is stripped before comparing, so "decimal(18, 2)" and
                    // "decimal(18,2)" count as the same type and no conversion runs.
                    var emptyStringReplaceRegex = new Regex(@"\s", RegexOptions.IgnoreCase);
                    if (!string.Equals(emptyStringReplaceRegex.Replace(dataColumnType, ""), emptyStringReplaceRegex.Replace(dataType, ""), System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // TRY_CONVET etc makes converting data across better when fall-over occurs
                        var convertToInterimType = "update " + quotedSchemaAndTableName + " set " + nameWithQuotes + " = convert(" + dataType + ", try_convert(" + dataColumnType + ", " + nameWithQuotes + "))";
                        DbConnection.ExecuteSqlCommand(convertToInterimType, timeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());

                        // convert the column back to its staging type
                        var convertToActualType = "alter table " + quotedSchemaAndTableName + " alter column " + nameWithQuotes + " " + dataColumnType;
                        DbConnection.ExecuteSqlCommand(convertToActualType, timeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
                    }
                }
            }
        }
    }
}
