using System.Data.SqlClient;

namespace Shared.Models
{
    /// <summary>
    /// Reads the database and server names out of an organisation's connection strings.
    /// </summary>
    internal static class OrganisationDatabaseNames
    {
        public static string DatabaseOf(string connectionString) =>
            string.IsNullOrWhiteSpace(connectionString) ? null : new SqlConnectionStringBuilder(connectionString).InitialCatalog;

        public static string HostOf(string connectionString) =>
            string.IsNullOrWhiteSpace(connectionString) ? null : new SqlConnectionStringBuilder(connectionString).DataSource;
    }
}
