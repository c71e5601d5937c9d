/*
 * Adds an int part file column to the table in the transferred items schema when it is missing.
 * The column check comes first, so a rerun of the step issues no second ALTER, which SQL Server
 * would reject as a duplicate column name.
 */
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;
using static Dorlavex.Constants.Sync.Constants;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.Item;

internal class AddPartFileColumnStep : Step
{
    public AddPartFileColumnStep(
        IWrappedSqlConnection dbConnection,
        ITableDefinition tableDef)
    {
        DbConnection = dbConnection;
        TableDefinition = tableDef;
    }

    public override string Identifier => nameof(AddPartFileColumnStep);

    private IWrappedSqlConnection DbConnection { get; }
    private ITableDefinition TableDefinition { get; }

    protected override void StepImplementation()
    {
        // The table is looked up by name in the transferred items schema, not in the definition's
        // own schema.
        var currentColumns = DbConnection.GetColumnNames(TableDefinition.TableName, TRANSFERRED_ITEMS_SCHEMA);
        if (currentColumns.Contains(PART_FILE_COLUMN_NAME))
        {
            return;
        }

        var partFileSql = "alter table " + TableDefinition.QuotedSchemaAndTableName + " " + Environment.NewLine +
                          $"add [{PART_FILE_COLUMN_NAME}] int " + Environment.NewLine;

        _ = DbConnection.ExecuteSqlCommand(
            partFileSql,
            commandTimeout: GetSyncSqlTimeout());
    }
}
