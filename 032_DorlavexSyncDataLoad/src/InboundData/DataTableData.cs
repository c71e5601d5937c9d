/*
 * Stages an in-memory DataTable by bulk inserting all of it into the session's temp table in a
 * single call, with the temp table definition naming the target.
 */
using Shared.Sql.Connection;
using System.Data;

namespace Dorlavex.Sync.DataLoad.InboundData
{
    public class DataTableData : AbstractInboundData
    {
        public DataTableData(
            DataLoadSession dataLoadSession,
            DataTable dataTable) : base(dataLoadSession)
        {
            DataTable = dataTable;
        }
        private DataTable DataTable { get; }

        protected override void ImplementationSpecificStaging(
            ISyncSqlConnectionCache sqlConnectionCache, ShortCircuitEvaluator shortCircuitEvaluator)
        {
            sqlConnectionCache.WrappedSqlConnection
                .BulkInsert(DataTable, DataLoadSession.TempTableDef);
        }
    }
}
