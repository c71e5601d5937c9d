/*
 * Builds an IDbColumnResolver for a database type and connection string, with a logger.
 */
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    public interface IDbColumnResolverProvider
    {
        IDbColumnResolver Create(string dbType, string connectionString, ILogger logger);
    }
}
