using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types by using the LIMIT keyword. Useful for MySQL type dialects.
    /// </summary>
    public class MySqlDbLikeDialectColumnResolver : BasicColumnResolver
    {
        public MySqlDbLikeDialectColumnResolver(string dbType, string connectionString, ILogger logger) : base(dbType, connectionString, logger)
        {
        }

        protected override string GenerateColumnQuery(string query)
        {
            // The alias is needed because many dialects reject a derived table with no name.
            return $"SELECT * FROM ({query})a LIMIT 0";
        }

        protected override string QueryDescriptor => "LIMIT 0";
    }
}
