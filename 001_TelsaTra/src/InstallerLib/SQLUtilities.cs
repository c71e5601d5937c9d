using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace InstallerLib
{
    /// <summary>
    /// The installer's SQL Server work: connections, running scripts with GO batches, logins and permissions, and the
    /// server version checks.
    /// </summary>
    public static class SQLUtilities
    {
        // Servers of a major version below this one still install, with a warning (out of Microsoft's support).
        private const int FirstSupportedMajorVersion = 13;

        private static readonly Dictionary<int, string> ReleaseNames = new Dictionary<int, string>
        {
            { 8, "SQL Server 2000" },
            { 9, "SQL Server 2005" },
            { 10, "SQL Server 2008" },
            { 11, "SQL Server 2012" },
            { 12, "SQL Server 2014" },
            { 13, "SQL Server 2016" },
            { 14, "SQL Server 2017" },
            { 15, "SQL Server 2019" },
            { 16, "SQL Server 2022" }
        };

        private static readonly Regex GoSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        public class SQLConnectionDetails
        {
            public string ServerName { get; set; }
            public bool IsUsingIntegratedSecurity { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }

        public static string GetSqlConnectionString(SQLConnectionDetails connectionDetails, bool useMasterDatabase = true)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = connectionDetails.ServerName };
            if (useMasterDatabase)
                builder.InitialCatalog = "master";

            if (connectionDetails.IsUsingIntegratedSecurity)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = connectionDetails.Username ?? "";
                builder.Password = connectionDetails.Password ?? "";
            }

            return builder.ConnectionString;
        }

        /// <summary>An open connection to the server's master database.</summary>
        public static SqlConnection GetSQLConnection(SQLConnectionDetails connectionDetails)
        {
            return OpenConnection(GetSqlConnectionString(connectionDetails));
        }

        private static SqlConnection OpenConnection(string connectionString)
        {
            var connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        public static SqlConnection GetSQLConnection(string serverName, bool isUsingIntegratedSecurity, string username, string password)
        {
            return GetSQLConnection(new SQLConnectionDetails
            {
                ServerName = serverName,
                IsUsingIntegratedSecurity = isUsingIntegratedSecurity,
                Username = username,
                Password = password
            });
        }

        /// <summary>An open connection to the named database on the server.</summary>
        public static SqlConnection GetSQLConnection(SQLConnectionDetails connectionDetails, string databaseName)
        {
            var builder = new SqlConnectionStringBuilder(GetSqlConnectionString(connectionDetails, false)) { InitialCatalog = databaseName };
            return OpenConnection(builder.ConnectionString);
        }

        /// <summary>True when the connection's database holds every one of the tables, named with their schema ("dbo.Setting").</summary>
        public static bool HasTables(SqlConnection connection, params string[] tableNames)
        {
            foreach (var tableName in tableNames)
            {
                using (var command = new SqlCommand("SELECT OBJECT_ID(@table, N'U')", connection))
                {
                    command.Parameters.AddWithValue("@table", tableName);
                    if (command.ExecuteScalar() is DBNull)
                        return false;
                }
            }
            return true;
        }

        /// <summary>Runs a script in the master database, one batch for each part between GO lines.</summary>
        public static void RunSQL(SQLConnectionDetails connectionDetails, string sql)
        {
            using (var connection = GetSQLConnection(connectionDetails))
            {
                foreach (var batch in SplitBatches(sql))
                {
                    using (var command = new SqlCommand(batch, connection) { CommandType = CommandType.Text, CommandTimeout = 0 })
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>The script's batches: the parts between lines holding only GO, empty ones dropped.</summary>
        public static IEnumerable<string> SplitBatches(string sql)
        {
            foreach (var batch in GoSeparator.Split(sql ?? ""))
            {
                if (!string.IsNullOrWhiteSpace(batch))
                    yield return batch.Trim();
            }
        }

        public static string GetVersionStringFromDatabase(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128))", connection))
            {
                connection.Open();
                return (string)command.ExecuteScalar();
            }
        }

        /// <summary>True when the version's major number is at least the installer's minimum. Throws FormatException on a malformed version.</summary>
        public static bool IsMinimumMajorVersionOrAbove(string versionString)
        {
            return Version.Parse(versionString).Major >= Utilities.Constants.VERSIONS.MINIMUM_SQL_SERVER_VERSION.Major;
        }

        /// <summary>True for a version the installer still accepts but no longer supports. Throws FormatException on a malformed version.</summary>
        public static bool IsDeprecatedMajorVersion(string versionString)
        {
            var major = Version.Parse(versionString).Major;
            return major >= Utilities.Constants.VERSIONS.MINIMUM_SQL_SERVER_VERSION.Major && major < FirstSupportedMajorVersion;
        }

        public static string GetSQLServerReleaseNameFromVersion(Version version)
        {
            return ReleaseNames.TryGetValue(version.Major, out var name) ? name : "SQL Server " + version;
        }

        /// <summary>True when the server accepts SQL Server logins as well as Windows logins.</summary>
        public static bool IsServerMixedLoginMode(SQLConnectionDetails connectionDetails)
        {
            using (var connection = GetSQLConnection(connectionDetails))
            using (var command = new SqlCommand("SELECT CAST(SERVERPROPERTY('IsIntegratedSecurityOnly') AS int)", connection))
            {
                return Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
        }

        /// <summary>The login the web application runs as under integrated security (the IIS application pool's NETWORK SERVICE).</summary>
        public static bool TryCreateIntegratedSecurityLogin(SqlConnection connection)
        {
            return TryRun(connection,
                "IF SUSER_ID(@login) IS NULL EXEC (N'CREATE LOGIN ' + QUOTENAME(@login) + N' FROM WINDOWS')",
                new SqlParameter("@login", @"NT AUTHORITY\NETWORK SERVICE"));
        }

        public static bool TryCreateLoginWithUsernamePassword(SqlConnection connection, string username, string password)
        {
            return TryRun(connection,
                "IF SUSER_ID(@login) IS NULL EXEC (N'CREATE LOGIN ' + QUOTENAME(@login) + N' WITH PASSWORD = ' + QUOTENAME(@password, '''') + N', CHECK_POLICY = OFF')",
                new SqlParameter("@login", Unbracket(username)),
                new SqlParameter("@password", password ?? ""));
        }

        /// <summary>Makes the login a user of the database in the db_owner role.</summary>
        public static bool TryGiveLoginDbOwner(SqlConnection connection, string databaseName, string login)
        {
            var sql = new StringBuilder()
                .Append("DECLARE @sql nvarchar(max) = N'USE ' + QUOTENAME(@database) + N'; ")
                .Append("IF USER_ID(' + QUOTENAME(@login, '''') + N') IS NULL CREATE USER ' + QUOTENAME(@login) + N' FOR LOGIN ' + QUOTENAME(@login) + N'; ")
                .Append("ALTER ROLE db_owner ADD MEMBER ' + QUOTENAME(@login) + N';'; ")
                .Append("EXEC (@sql)")
                .ToString();
            return TryRun(connection, sql,
                new SqlParameter("@database", databaseName ?? ""),
                new SqlParameter("@login", Unbracket(login)));
        }

        public static bool TryGiveLoginPermissionToCreateDatabases(SqlConnection connection, string login)
        {
            return TryRun(connection,
                "EXEC (N'USE [master]; GRANT CREATE ANY DATABASE TO ' + QUOTENAME(@login))",
                new SqlParameter("@login", Unbracket(login)));
        }

        // The callers name the integrated login already bracketed: "[NT AUTHORITY\NETWORK SERVICE]".
        private static string Unbracket(string login)
        {
            login = login ?? "";
            return login.Length > 1 && login.StartsWith("[") && login.EndsWith("]")
                ? login.Substring(1, login.Length - 2).Replace("]]", "]")
                : login;
        }

        private static bool TryRun(SqlConnection connection, string sql, params SqlParameter[] parameters)
        {
            try
            {
                using (var command = new SqlCommand(sql, connection) { CommandType = CommandType.Text })
                {
                    command.Parameters.AddRange(parameters);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }
    }
}
