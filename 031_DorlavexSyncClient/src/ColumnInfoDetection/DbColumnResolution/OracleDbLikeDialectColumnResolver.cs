using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types by using ROWNUM. Useful for oracle type dialects. May not work if query is taking a long time to return results.
    /// but in that case Dorlavex' service would fail to execute anyway.
    /// </summary>
    public class OracleDbLikeDialectColumnResolver : BasicColumnResolver
    {
        public OracleDbLikeDialectColumnResolver(string dbType, string connectionString, ILogger logger) : base(dbType, connectionString, logger)
        {
        }

        protected override string GenerateColumnQuery(string query)
        {
            // This returns zero rows but still exposes the result schema.
            return $"SELECT * FROM ({query})a WHERE ROWNUM <= 0";
        }

        protected override string QueryDescriptor => "ROWNUM <= 0";
    }
}
