/*
 * Creates the temp table from its column definitions in the dbo schema.
 */
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item;

internal class CreateTempTableStep : Step
{
    public CreateTempTableStep(
        IWrappedSqlConnection dbConnection,
        ITempTable tempTableDef)
    {
        DbConnection = dbConnection;
        TempTableDefinition = tempTableDef;
    }

    public override string Identifier => nameof(CreateTempTableStep);

    private IWrappedSqlConnection DbConnection { get; }
    private ITempTable TempTableDefinition { get; }

    protected override void StepImplementation()
    {
        // The schema is fixed to dbo rather than taken from the definition, and no existence check
        // runs before the create.
        DbConnection.CreateTable(TempTableDefinition.TableName, TempTableDefinition.ColumnDefinitionsForTableCreation, "dbo");
    }
}
