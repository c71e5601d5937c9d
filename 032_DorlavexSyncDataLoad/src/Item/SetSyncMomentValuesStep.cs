/*
 * Stamps every row of the temp table with the processing start time in its SyncMoment column. The
 * snapshot purge and retention deletes later filter the item table on that column.
 */
using System;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.DataLoad.Tables;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Item
{
    internal class SetSyncMomentValuesStep : Step
    {
        public SetSyncMomentValuesStep(IWrappedDBConnection dbConnection, ITempTable tempTableDef, DateTime startOfProcessing)
        {
            DbConnection = dbConnection;
            TempTableDefinition = tempTableDef;
            StartOfProcessing = startOfProcessing;
        }

        public override string Identifier { get { return "SetSyncMomentValuesStep"; } }

        private IWrappedDBConnection DbConnection { get; }
        private ITempTable TempTableDefinition { get; }
        private DateTime StartOfProcessing { get; }

        protected override void StepImplementation()
        {
            // There is no WHERE clause, so every row is overwritten. The value is sent as an ISO
            // 8601 string literal for SQL Server to convert.
            var command = "UPDATE " + TempTableDefinition.QuotedSchemaAndTableName
                          + " SET SyncMoment = '" + StartOfProcessing.ToIso8601DateTimeString() + "'";
            DbConnection.ExecuteSqlCommand(command, commandTimeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }
    }
}
