using System.Data.SqlClient;

namespace Shared.Sql
{
    public static class Utilities
    {
        /// <summary>
        /// The connection string with its Application Name set, so the server can tell the
        /// connections of each part of the application apart (and pool them separately).
        /// </summary>
        public static string ChangeApplicationName(string connectionString, string applicationName)
        {
            return new SqlConnectionStringBuilder(connectionString) { ApplicationName = applicationName }.ConnectionString;
        }
    }
}
