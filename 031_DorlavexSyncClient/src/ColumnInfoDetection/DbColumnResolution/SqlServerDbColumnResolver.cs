/*
 * Asks SQL Server to describe the first result set of a query without running it, then maps each
 * described column to a sync data type. The query text is embedded as a string literal in a call
 * to sys.dm_exec_describe_first_result_set, and each returned row becomes one column. Each
 * column's declared type is split into a base name and a length before mapping. A row that reports
 * an error ends resolution with ColumnResolutionFailedException.
 */
using System.Threading.Tasks;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using System;
using Shared.Extensions;
using System.Text.RegularExpressions;
using Shared.Logging.Logger;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Gets column types using the sp_describe_first_result_set stored procedure, or the sys.dm_exec_describe_first_result_set function for >= sql 2012
    /// This can infer types fairly accurately, but needs to call a database function to determine
    /// types from the text, so it may have problems with complex queries using UDFs. 
    /// </summary>
    public class SqlServerDbColumnResolver : IDbColumnResolver
    {
        /// <summary>
        /// Splits a declared type into a base name and a length. "varchar(50)" gives "varchar" and
        /// "50", "decimal(18,2)" gives "decimal" and "18", and "int" gives "int" with an empty
        /// length.
        /// </summary>
        private static Regex ColumnTypeRegex = new Regex(@"([a-z]+)\(?([0-9]*)\)?", RegexOptions.Compiled);

        public SqlServerDbColumnResolver(string connectionString, ILogger logger)
        {
            ConnectionString = connectionString;
            Logger = logger;
        }

        private ILogger Logger { get; }

        private string ConnectionString { get; }

        private string QueryDescriptor => "sys.dm_exec_describe_first_result_set";

        public async Task<List<Column>> Resolve(string query)
        {
            // Single quotes in the query are doubled so the text can sit inside the quoted
            // literal. Hidden columns are filtered out, but error rows are kept so they reach the
            // check below.
            query = $@"select name, system_type_name, scale, precision, error_state, error_message
from sys.dm_exec_describe_first_result_set('{query.DoubleSingleQuotes()}', null, 1)
where is_hidden <> 1 or error_state is not null";

            try
            {
                using (var databaseConnection = "SQL Server".ConnectionForDatabase(ConnectionString))
                {
                    await databaseConnection.OpenAsync();
                    using (var command = query.CommandForConnection(databaseConnection))
                    {    
                        using (var reader = await command.ExecuteReaderAsync())
                        {
                            var columns = new List<Column>();
                            while (await reader.ReadAsync())
                            {
                                var row = reader.GetCurrentRow();
                                // Column 4 is error_state. A non-null value means the server could
                                // not describe the query, and its error_message becomes the
                                // exception text.
                                if (!reader.IsDBNull(4))
                                {
                                    var error = row[5].ToString();
                                    throw new ColumnResolutionFailedException($"{QueryDescriptor}: {error}");
                                }

                                var name = row[0].ToString();
                                var originalDataType = row[1].ToString();
                                var scale = row[2].ToString();
                                var precision = row[3].ToString();
                                var match = ColumnTypeRegex.Match(originalDataType);
                                var type = match.Groups[1].Value;
                                var length = match.Groups[2].Value;
                                var syncDataType = SqlColumnMapping.MapDbDataTypeToSyncDataType(type, null, length, scale, precision);
                                columns.Add(new Column {Name = name, Type = syncDataType});
                            }

                            return columns;
                        }
                    }
                }
            }
            catch (ColumnResolutionFailedException)
            {
                // Rethrown unchanged, so the server's own error text is neither logged nor
                // replaced by "Query failed".
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error("Error running query: " + query + ". $" + ex.Message);
                throw new ColumnResolutionFailedException($"{QueryDescriptor}: Query failed", ex);
            }
        }
    }
}
