using System;
using System.Data;
using System.Data.SqlClient;

namespace Shared.Sql
{
    /// <summary>
    /// Questions about SQL Server databases asked on a plain connection.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// Whether the server that the connection string points at has the named database.
        /// </summary>
        public static bool Exists(string connectionString, string databaseName)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = new SqlCommand("select count(*) from sys.databases where [name] = @name", connection);
            command.Parameters.AddWithValue("@name", databaseName ?? string.Empty);
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// The size in MB of the files of the connection's database (opened if closed).
        /// </summary>
        public static decimal Size(SqlConnection connection)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            using var command = new SqlCommand("select sum(cast([size] as bigint)) from sys.database_files", connection);
            var pages = command.ExecuteScalar();
            return pages == null || pages is DBNull ? 0m : Convert.ToDecimal(pages) * 8m / 1024m;
        }
    }
}
