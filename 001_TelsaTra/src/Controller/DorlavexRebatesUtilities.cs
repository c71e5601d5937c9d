using InstallerLib;

namespace TelsaTra.Controller
{
    /// <summary>Reads an existing rebates database for the application databases page.</summary>
    public static class DorlavexRebatesUtilities
    {
        /// <summary>Valid when the database holds the rebates setup and master headers (028's DorlavexRebates script).</summary>
        public static DorlavexAppDbDetails LoadDorlavexRebatesDetails(SQLUtilities.SQLConnectionDetails connectionDetails, string databaseName)
        {
            using (var connection = SQLUtilities.GetSQLConnection(connectionDetails, databaseName))
            {
                return new DorlavexAppDbDetails
                {
                    Type = AppDatabaseType.Rebates,
                    IsExistingDbValid = SQLUtilities.HasTables(connection, "dbo.RBTSetup", "dbo.RBTMasterHeader")
                };
            }
        }
    }
}
