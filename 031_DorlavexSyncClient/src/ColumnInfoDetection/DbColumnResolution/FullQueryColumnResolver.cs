using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types by executing the exact specified query (limited by timeout) and parsing the returned column types.
    /// </summary>
    public class FullQueryColumnResolver : BasicColumnResolver
    {
        /// <summary>
        /// This is the last resort in the cascade and runs the query as written.
        /// </summary>
        public FullQueryColumnResolver(string dbType, string connectionString, ILogger logger) : base(dbType, connectionString, logger)
        {
        }

        /// <summary>
        /// Returns the same query without modification since the method just returns the full query.
        /// </summary>
        protected override string GenerateColumnQuery(string query)
        {
            // The real query runs here, bounded only by the 5-second timeout.
            return query;
        }

        protected override string QueryDescriptor => "Full Query";
    }
}
