using System.Data.SqlClient;

namespace Shared.Helpers
{
    public static class SqlHelpers
    {
        /// <summary>Whether a connection to the server the connection string names can be opened.</summary>
        public static bool CanConnectToServer(string connectionString) => CanOpen(connectionString);

        /// <summary>Whether a connection to the named database on that server can be opened.</summary>
        public static bool CanConnectToDatabase(string connectionString, string databaseName) =>
            CanOpen(new SqlConnectionStringBuilder(connectionString) { InitialCatalog = databaseName }.ConnectionString);

        private static bool CanOpen(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (SqlException)
            {
                return false;
            }
        }
    }
}
