/*
 * Finds column types by wrapping the query as "SELECT TOP 0 * FROM (query)a", which returns the
 * result's columns but no rows. The derived table needs the alias "a".
 */
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types by executing the query with TOP 0.
    /// </summary>
    public class SqlServerLikeDialectColumnResolver : BasicColumnResolver
    {
        public SqlServerLikeDialectColumnResolver(string dbType, string connectionString, ILogger logger) : base(dbType, connectionString, logger)
        {
        }

        protected override string GenerateColumnQuery(string query)
        {
            return $"SELECT TOP 0 * FROM ({query})a";
        }

        protected override string QueryDescriptor => "TOP 0";
    }
}
