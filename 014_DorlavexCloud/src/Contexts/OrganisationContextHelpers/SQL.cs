/*
 * Builds organisation-specific SQL names and creates or drops SQL Server logins. Names come from
 * the subdomain and an optional prefix, with hyphens stripped. Login names are lowercased,
 * database names uppercased, so "Acme-Co" with prefix "org" gives login "orgacmeco" or database
 * "orgACMECO_suffix". CreateUser and DropUser pass the name and password as parameters. The
 * statement quotes them with quotename and runs them as dynamic SQL, because login DDL cannot take
 * parameters directly.
 */
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers
{
    public static class SQL
    {
        public static string GenerateDatabaseName(string subdomain, string prefix, string suffix)
        {
            return $"{prefix}{SanitiseForSql(subdomain).ToUpper()}_{suffix}";
        }

        /// <summary>
        /// The "_suffix" part is appended only when a suffix is given, so a null suffix yields just
        /// prefix plus subdomain.
        /// </summary>
        public static string GenerateSQLLoginName(string subdomain, string prefix, string suffix = null)
        {
            return $"{prefix}{SanitiseForSql(subdomain).ToLower()}{(suffix != null ? $"_{suffix}" : string.Empty)}";
        }

        /// <summary>
        /// A missing prefix becomes an empty string. A set one is trimmed, lowercased and
        /// hyphen-stripped, so " Org-1 " becomes "org1".
        /// </summary>
        internal static string GetOrganisationSqlPrefix(ISettingContext settings)
        {
            var prefix = settings.Organisation_Sql_Prefix;
            if (prefix != null) return SanitiseForSql(prefix.Trim().ToLower());
            return string.Empty;
        }

        /// <summary>
        /// Creates the SQL Server login an organisation's databases are reached with (on the
        /// server's master database); an existing login of that name gets the new password.
        /// </summary>
        public static void CreateUser(string connectionString, string username, string password)
        {
            Execute(connectionString,
                "declare @sql nvarchar(max) = case when exists (select 1 from sys.server_principals where [name] = @username) " +
                "then N'ALTER LOGIN ' else N'CREATE LOGIN ' end + quotename(@username) + N' WITH PASSWORD = ' + quotename(@password, ''''); " +
                "exec (@sql);",
                new SqlParameter("@username", username),
                new SqlParameter("@password", password));
        }

        /// <summary>
        /// Drops the SQL Server login of that name, if there is one.
        /// </summary>
        public static void DropUser(string connectionString, string username)
        {
            Execute(connectionString,
                "if exists (select 1 from sys.server_principals where [name] = @username) " +
                "begin declare @sql nvarchar(max) = N'DROP LOGIN ' + quotename(@username); exec (@sql); end",
                new SqlParameter("@username", username));
        }

        /// <summary>
        /// Opens a fresh connection per call and disposes the command and connection when the
        /// statement finishes or throws.
        /// </summary>
        private static void Execute(string connectionString, string sql, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Only hyphens are removed, and a null input throws because Replace is called on it.
        /// </summary>
        private static string SanitiseForSql(string toSanitise)
        {
            return toSanitise.Replace("-", string.Empty);
        }
    }
}
