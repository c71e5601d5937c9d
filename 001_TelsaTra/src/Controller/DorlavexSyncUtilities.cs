using InstallerLib;

namespace TelsaTra.Controller
{
    /// <summary>Reads an existing sync database for the application databases page.</summary>
    public static class DorlavexSyncUtilities
    {
        /// <summary>Valid when the database holds the sync schema's sources and items (033's entity model).</summary>
        public static DorlavexAppDbDetails LoadDorlavexSyncDetails(SQLUtilities.SQLConnectionDetails connectionDetails, string databaseName)
        {
            using (var connection = SQLUtilities.GetSQLConnection(connectionDetails, databaseName))
            {
                return new DorlavexAppDbDetails
                {
                    Type = AppDatabaseType.Sync,
                    IsExistingDbValid = SQLUtilities.HasTables(connection, "sync.Source", "sync.Item")
                };
            }
        }
    }
}
