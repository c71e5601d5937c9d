using System.Runtime.CompilerServices;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;
using static Dorlavex.Constants.Sync.Constants;
using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Sync.DataLoad.Item;

/// <summary>
/// Creates the persisted table and its incremental index only when the table is missing.
/// </summary>
internal class CreateItemTableStep : Step
{
    public CreateItemTableStep(
        IWrappedSqlConnection dbConnection,
        IPersistedTable persistedTable)
    {
        DbConnection = dbConnection;
        PersistedTable = persistedTable;
    }

    public override string Identifier => nameof(CreateItemTableStep);

    private IWrappedSqlConnection DbConnection { get; }
    private IPersistedTable PersistedTable { get; }

    protected override void StepImplementation()
    {
        //this step is only to be run if the table doesn't already exist.
        //without this if condition checking for the table existence, then
        //this step gets repeated on a subsequet retry attempt which it doesn't need to.
        if (DbConnection.DoesTableExist(PersistedTable.TableName, TRANSFERRED_ITEMS_SCHEMA))
        {
            return;
        }

        DbConnection.CreateTable(PersistedTable.TableName, PersistedTable.ColumnDefinitionsForTableCreation, TRANSFERRED_ITEMS_SCHEMA);

        var itemIndexCreator = new ItemIndexCreator(DbConnection);

        // The index is made only together with a new table, so a table that already exists keeps
        // its current index.
        itemIndexCreator.CreateIncrementalDataColumnIndex(PersistedTable);
    }
}
