/*
 * Creates a fresh SqlConnection for the given string on every call and wraps it, so callers work
 * through IWrappedSqlConnection rather than SqlConnection.
 */
using System.Data.SqlClient;
using JetBrains.Annotations;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class WrappedSqlConnectionFactory : IWrappedSqlConnectionFactory
    {
        public IWrappedSqlConnection CreateSqlConnection(string connectionString)
        {
            return new WrappedSqlConnection(new SqlConnection(connectionString));
        }
    }
}
