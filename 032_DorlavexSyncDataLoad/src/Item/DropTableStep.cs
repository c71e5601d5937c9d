/*
 * Drops a table by name in the schema its definition carries, not in the fixed transferred items
 * schema the item steps use.
 */
using static Dorlavex.Constants.Sync.Constants;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item;

/// <summary>
/// Drops the given table.
/// </summary>
internal class DropTableStep : Step
{
    public DropTableStep(IWrappedDBConnection dbConnection, ITableDefinition tableDefinition)
    {
        DbConnection = dbConnection;
        TableDefinition = tableDefinition;
    }

    /// <summary>
    /// The quoted schema and table name are part of the identifier, so drop steps for different
    /// tables are told apart.
    /// </summary>
    public override string Identifier => nameof(DropTableStep) + ":" + TableDefinition.QuotedSchemaAndTableName;

    private IWrappedDBConnection DbConnection { get; }
    private ITableDefinition TableDefinition { get; }

    protected override void StepImplementation()
    {
        DbConnection.DropTable(
            TableDefinition.TableName,
            TableDefinition.Schema);
    }
}
