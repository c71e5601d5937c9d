/*
 * Gives a persisted table in the transferred items schema an identity sync row number column, then
 * a clustered primary key on that column. When the column already exists, the step returns before
 * either statement runs. The key is added only after the column, because the constraint names that
 * column.
 */
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;
using static Dorlavex.Constants.Sync.Constants;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.Item;

internal class AddSyncRowNumberColumnStep : Step
{
    public AddSyncRowNumberColumnStep(
        IWrappedSqlConnection dbConnection,
        IPersistedTable persistedTable)
    {
        DbConnection = dbConnection;
        PersistedTable = persistedTable;
    }

    public override string Identifier => nameof(AddSyncRowNumberColumnStep);

    private IWrappedSqlConnection DbConnection { get; }
    private IPersistedTable PersistedTable { get; }

    protected override void StepImplementation()
    {
        var currentColumns = DbConnection.GetColumnNames(PersistedTable.TableName, TRANSFERRED_ITEMS_SCHEMA);
        if (currentColumns.Contains(SYNC_ROW_NUMBER_COLUMN_NAME))
        {
            return;
        }

        //add the sync row count as identity
        var syncRowNumberSql = "alter table " + PersistedTable.QuotedSchemaAndTableName + " " + Environment.NewLine +
                               $"add [{SYNC_ROW_NUMBER_COLUMN_NAME}] int identity(1, 1) " + Environment.NewLine +
                               "go" + Environment.NewLine;

        // The identity starts at 1 and steps by 1, so rows already in the table get numbers as the
        // column is added. The script text ends with a GO batch separator line and is run through
        // ExecuteScript.
        DbConnection.ExecuteScript(
            syncRowNumberSql,
            GetSyncSqlTimeout());

        AddPrimaryKeyToTable(DbConnection, PersistedTable);
    }

    private static void AddPrimaryKeyToTable(IWrappedDBConnection dbConnection, ITableDefinition tableDefinition)
    {
        // For a table named Items the key is named PK_Items, and it is passed through
        // QuoteIdentifier before use.
        var pkName = "PK_" + tableDefinition.TableName;
            
        _ = dbConnection.ExecuteSqlCommand(
            $"alter table {tableDefinition.QuotedSchemaAndTableName} " +
            $"add constraint {pkName.QuoteIdentifier()} primary key clustered ({SYNC_ROW_NUMBER_COLUMN_NAME})",
            commandTimeout: GetSyncSqlTimeout());
    }
}
