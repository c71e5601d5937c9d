/*
 * Finds a query's column names and types by trying a series of resolvers chosen for the database
 * type, and returns the result of the first that succeeds. When a resolver throws
 * ColumnResolutionFailedException it is skipped and its message is kept. Any other exception
 * escapes at once. Every series ends with the resolver that runs the full query.
 */
using System.Threading.Tasks;
using Shared.Logging.Logger;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Tries different column resolution methods until columns are resolved or all methods are exhausted.
    /// </summary>
    public class CascadingDbColumnResolver : IDbColumnResolver
    {
        public CascadingDbColumnResolver(string dbType, string connectionString, ILogger logger)
        {
            DbType = dbType;
            ConnectionString = connectionString;
            Logger = logger;
        }

        private string DbType { get; }

        private string ConnectionString { get; }

        private ILogger Logger { get; }

        public async Task<List<Column>> Resolve(string sql)
        {
            var errorMessages = new List<string>();

            // The series is built lazily, so a later resolver is only handed out after the earlier
            // ones have failed.
            foreach (var resolver in GetResolversOrderedForDbType())
            {
                try
                {
                    return await resolver.Resolve(sql);
                }
                catch (ColumnResolutionFailedException resolutionFailedException)
                {
                    errorMessages.Add(resolutionFailedException.Message);
                }
            }

            // Reached only when every resolver failed. For "MySQL" with generic failures the text
            // is "LIMIT 0: Query failed" and "Full Query: Query failed" on separate lines.
            throw new ColumnResolutionFailedException(string.Join("\n", errorMessages));
        }

        private IEnumerable<IDbColumnResolver> GetResolversOrderedForDbType()
        {
            var mySqlLikeResolver = new MySqlDbLikeDialectColumnResolver(DbType, ConnectionString, Logger);
            var oracleLikeColumnResolver = new OracleDbLikeDialectColumnResolver(DbType, ConnectionString, Logger);
            var sqlServerLikeColumnResolver = new SqlServerLikeDialectColumnResolver(DbType, ConnectionString, Logger);

            // The match is exact and case-sensitive, so a value such as "mysql" takes the default
            // branch, which tries LIMIT 0, then ROWNUM <= 0, then TOP 0.
            switch (DbType)
            {
                case "SQL Server":
                    // For SQL Server the server is first asked to describe the result set, and TOP
                    // 0 is tried only if that fails.
                    yield return new SqlServerDbColumnResolver(ConnectionString, Logger);
                    yield return sqlServerLikeColumnResolver;
                    break;
                case "MySQL":
                    yield return mySqlLikeResolver;
                    break;
                case "Oracle":
                    yield return oracleLikeColumnResolver;
                    break;
                default:
                    yield return mySqlLikeResolver;
                    yield return oracleLikeColumnResolver;
                    yield return sqlServerLikeColumnResolver;
                    break;
            }

            // Always fall back to running the full query (limited by timeout) if none of the other column resolution methods work.
            yield return new FullQueryColumnResolver(DbType, ConnectionString, Logger);
        }
    }
}
