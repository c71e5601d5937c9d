/*
 * Lists account codes of profit-and-loss accounts by running generated SQL on the master
 * connection and reading the first column of each returned row.
 */
using System.Collections.Generic;
using Shared.Sql.Connection;
using System.Data;
using Dorlavex.FS.Handlers;
using Dorlavex.Database.Metadata;
using System.Linq;
using Dorlavex.FS.Queries;

namespace Dorlavex.FS
{
    public class StatementAccountService : IStatementAccountService
    {
        public StatementAccountService(IGetStatementAccountMappingHandler getStatementAccountMapping, IMasterSqlConnectionCache masterSqlConnectionCache)
        {
            GetStatementAccountMapping = getStatementAccountMapping;
            MasterSqlConnectionCache = masterSqlConnectionCache;
        }

        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
        public IGetStatementAccountMappingHandler GetStatementAccountMapping { get; }

        public IEnumerable<string> GetProfitAndLossAccountCodes(Database.Metadata.DatabaseMetadata databaseMetadata)
        {
            // The SQL is generated for the Account dimension, filtering streams with
            // IsProfitAndLossStream and targeting the metadata's database name.
            var getP2L = DimensionEntities.GetSql(databaseMetadata, dimensionName: "Account", streamSelector: DimensionEntities.IsProfitAndLossStream,
                databaseName: databaseMetadata.DatabaseName);

                // ToArray runs the query immediately, so the connection is used within this call
                // and not during later enumeration.
                return MasterSqlConnectionCache.WrappedSqlConnection.DataTable(getP2L)
                    .AsEnumerable()
                    .Select(r => r[0].ToString())
                    .ToArray();
        }
    }
}
