/*
 * Builds the incremental data column index on the temp table through a new ItemIndexCreator.
 * CreateItemTableStep builds the same index on the persisted table when that table is first
 * created.
 */
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item;

internal class CreateIncrementalIndexOnTempStep : Step
{
    public CreateIncrementalIndexOnTempStep(
        IWrappedSqlConnection dbConnection,
        ITempTable tableDefinition)
    {
        DbConnection = dbConnection;
        TempTable = tableDefinition;
    }

    public override string Identifier => nameof(CreateIncrementalIndexOnTempStep);

    private IWrappedSqlConnection DbConnection { get; }
    private ITempTable TempTable { get; }

    protected override void StepImplementation()
    {
        var itemIndexCreator = new ItemIndexCreator(DbConnection);
        itemIndexCreator.CreateIncrementalDataColumnIndex(TempTable);
    }
}
