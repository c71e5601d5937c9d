/*
 * Runs the incremental data index alignment of ItemIndexCreator against the persisted table,
 * logged at info level through the constructor's base call.
 */
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item;

internal class AlignIncrementalDataIndexStep : Step
{
    public AlignIncrementalDataIndexStep(
        IWrappedSqlConnection dbConnection,
        IPersistedTable persistedTable)
        : base(LogType.Info) //info level log to record index aligning for the concern of performance
    {
        DbConnection = dbConnection;
        PersistedTable = persistedTable;
    }

    public override string Identifier => nameof(AlignIncrementalDataIndexStep);

    private IWrappedSqlConnection DbConnection { get; }
    private IPersistedTable PersistedTable { get; }

    protected override void StepImplementation()
    {
        // A fresh ItemIndexCreator is built on each run over the step's connection, and the step
        // keeps no index state of its own.
        var itemIndexCreator = new ItemIndexCreator(DbConnection);
        itemIndexCreator.AlignIncrementalDataIndex(PersistedTable);
    }
}
