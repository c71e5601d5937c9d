using System;
using System.Threading.Tasks;
using System.Linq;
using System.Data.SqlClient;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Shared.Extensions;
using Shared.Logging.Logger;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types by executing a query.
    /// Abstract class designed to be extended by resolver classes that require specialised query handling.
    /// </summary>
    public abstract class BasicColumnResolver : IDbColumnResolver
    {
        private string DbType { get; }

        private string ConnectionString { get; }

        private ILogger Logger { get; }

        /// <summary>
        /// Kept short because these detection queries are meant to return no rows or only metadata.
        /// </summary>
        private const int COMMAND_TIMEOUT_SECONDS = 5;

        protected BasicColumnResolver(string dbType, string connectionString, ILogger logger)
        {
            DbType = dbType;
            ConnectionString = connectionString;
            Logger = logger;
        }

        public async Task<List<Column>> Resolve(string query)
        {
            query = GenerateColumnQuery(query);

            try
            {
                using (var databaseConnection = DbType.ConnectionForDatabase(ConnectionString))
                {
                    await databaseConnection.OpenAsync();
                    using (var command = query.CommandForConnection(databaseConnection))
                    {
                        command.CommandTimeout = COMMAND_TIMEOUT_SECONDS;
                        using (var queryReader = await command.ExecuteReaderAsync())
                        {
                            return new SyncDataTypedColumnsProvider().GetColumnsFromDataReader(queryReader)
                                .Select(col => new Column{ Name = col.Name, Type = col.Type})
                                .ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Timeouts are detected by matching the SqlException message text, so they are
                // reported without the inner exception.
                if (ex is SqlException && ex.Message.Contains("Execution Timeout Expired."))
                {
                    Logger.Error($"Query timed out after {COMMAND_TIMEOUT_SECONDS} seconds: {query}.");
                    throw new ColumnResolutionFailedException($"{QueryDescriptor}: Query timed out after {COMMAND_TIMEOUT_SECONDS} seconds");
                }

                Logger.Error("Error running query: " + query + ". $" + ex.Message);
                throw new ColumnResolutionFailedException($"{QueryDescriptor}: Query failed", ex);
            }
        }

        /// <summary>
        /// Creates the query used to get the columns. This allows quick detection changes to be made by subclasses while
        /// keeping the shared query details within the base class.
        /// </summary>
        protected abstract string GenerateColumnQuery(string query);

        /// <summary>
        /// A short description of the method used to identify columns, to provide as context for any resulting errors.
        /// </summary>
        protected abstract string QueryDescriptor { get; }
    }
}
