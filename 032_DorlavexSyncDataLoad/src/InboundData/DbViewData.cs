/*
 * Stages data by running one INSERT ... SELECT on the server that copies the session's columns
 * from a database view into the temp table, so the rows never pass through this process.
 */
using Dorlavex.Constants.Sync;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using System.Linq;

namespace Dorlavex.Sync.DataLoad.InboundData
{
    public class DbViewData : AbstractInboundData
    {
        public DbViewData(DataLoadSession dataLoadSession, Identifier schema, Identifier viewName) : base(dataLoadSession)
        {
            Schema = schema;
            ViewName = viewName;
        }

        private Identifier Schema { get; }
        private Identifier ViewName { get; }

        protected override void ImplementationSpecificStaging(
            ISyncSqlConnectionCache sqlConnectionCache, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            var tempTableName = DataLoadSession.TempTableDef.QuotedSchemaAndTableName;

            var columnNameList = DataLoadSession.SessionColumns.Select(col => Identifier.Create(col.Name).ToString()).Join(", ");
            // The column list and the select list come from the same SessionColumns sequence in
            // the same order, so each selected expression lands in the matching temp table column.
            var selectedColumnList = DataLoadSession.SessionColumns.Select(GetSelectExpression).Join(", ");

            var insertQuery = $"INSERT INTO {tempTableName} ({columnNameList}) SELECT {selectedColumnList} FROM {Schema}.{ViewName}";

            sqlConnectionCache.WrappedSqlConnection.ExecuteSqlCommand(
                insertQuery,
                timeout: Dorlavex.Constants.Sync.Constants.GetSyncSqlTimeout());
        }

        private string GetSelectExpression(Dorlavex.Sync.CrossRuntime.ColumnContract.IColumnContract column)
        {
            if (column.Type == "X")
            {
                // For contract type "X" the value is wrapped in TRY_CONVERT to the shared
                // invalid-contract SQL type, so values that fail conversion become NULL instead of
                // failing the whole insert.
                return $"TRY_CONVERT({Dorlavex.Sync.DataLoad.Item.ColumnContractUtilities.SQL_TYPE_FOR_INVALID_CONTRACT_TYPE}, {Identifier.Create(column.Name)})";
            }
            return Identifier.Create(column.Name).ToString();
        }
    }
}
