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

        /// <summary>
        /// Drops the database if it exists, first closing other connections to it (timeout in seconds).
        /// </summary>
        public static void Drop(string connectionString, string databaseName, int timeout) =>
            Run(connectionString, timeout, databaseName, @"if db_id(@databaseName) is not null
begin
    declare @sql nvarchar(max) = N'alter database ' + quotename(@databaseName) + N' set single_user with rollback immediate; drop database ' + quotename(@databaseName);
    exec (@sql);
end");

        /// <summary>
        /// Backs the database up to "&lt;name&gt;.bak" in the server's default backup folder, replacing an
        /// earlier backup there (timeout in seconds).
        /// </summary>
        public static void Backup(string connectionString, string databaseName, int timeout) =>
            Run(connectionString, timeout, databaseName, "backup database @databaseName to disk = @fileName with init");

        /// <summary>
        /// Restores the database from the backup that <see cref="Backup"/> wrote, over the database
        /// (timeout in seconds).
        /// </summary>
        public static void Restore(string connectionString, string databaseName, int timeout) =>
            Run(connectionString, timeout, databaseName, "restore database @databaseName from disk = @fileName with replace");

        /// <summary>
        /// Gives the login a user in the database that can read and write its tables.
        /// </summary>
        public static void GrantUserAccess(string connectionString, string login, string databaseName) =>
            RunInDatabase(connectionString, databaseName, login, null, @"declare @sql nvarchar(max) =
    N'if database_principal_id(' + quotename(@login, '''') + N') is null create user ' + quotename(@login) + N' for login ' + quotename(@login) + N'; ' +
    N'alter role db_datareader add member ' + quotename(@login) + N'; alter role db_datawriter add member ' + quotename(@login) + N';';
exec (@sql);");

        /// <summary>
        /// Lets the login's user in the database run the stored procedure (in dbo).
        /// </summary>
        public static void GrantUserExcecuteStoredProcedure(string connectionString, string login, string databaseName, string storedProcedure) =>
            RunInDatabase(connectionString, databaseName, login, storedProcedure,
                "declare @sql nvarchar(max) = N'grant execute on dbo.' + quotename(@procedure) + N' to ' + quotename(@login); exec (@sql);");

        private static void Run(string connectionString, int timeout, string databaseName, string sql)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = new SqlCommand(sql, connection) { CommandTimeout = timeout };
            command.Parameters.AddWithValue("@databaseName", databaseName);
            command.Parameters.AddWithValue("@fileName", databaseName + ".bak");
            command.ExecuteNonQuery();
        }

        private static void RunInDatabase(string connectionString, string databaseName, string login, string storedProcedure, string sql)
        {
            var builder = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = databaseName };
            using var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            command.Parameters.AddWithValue("@login", login);
            command.Parameters.AddWithValue("@procedure", (object)storedProcedure ?? DBNull.Value);
            command.ExecuteNonQuery();
        }
    }
}
