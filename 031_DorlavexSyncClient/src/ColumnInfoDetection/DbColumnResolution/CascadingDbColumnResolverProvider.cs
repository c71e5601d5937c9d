using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Provides an instance of CascadingDbColumnResolver.
    /// </summary>
    /// <inheritdoc cref="CascadingDbColumnResolver"/>
    public class CascadingDbColumnResolverProvider : IDbColumnResolverProvider
    {
        /// <summary>
        /// Creates an instance of CascadingDbColumnResolver.
        /// </summary>
        /// <param name="dbType">The database type to use in order to get columns, e.g. MySQL.</param>
        /// <param name="connectionString">Connection string/parameters to be used when connecting to the database.</param>
        /// <param name="logger">A logger used to log any failures when identifying columns.</param>
        public IDbColumnResolver Create(string dbType, string connectionString, ILogger logger)
        {
            // A new resolver is made for each call; nothing is cached.
            return new CascadingDbColumnResolver(dbType, connectionString, logger);
        }
    }
}
