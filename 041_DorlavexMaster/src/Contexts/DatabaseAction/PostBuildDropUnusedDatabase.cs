/*
 * Cleans up after a build: a cancelled build drops the database it was building, a successful one
 * drops the old live database, and any other status drops nothing.
 */
using Dorlavex.Master.Models;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    internal static class PostBuildDropUnusedDatabase
    {
        public static void Run(IDBModificationConnection sqlConnection, DatabaseBuildRequest postBuildResult, BuildStatus buildStatus)
        {
            if (buildStatus == Models.BuildStatus.Cancelled)
            {
                DropDatabaseIfItExists(sqlConnection, postBuildResult.BuildDatabaseName);
            }
            else if (buildStatus == Models.BuildStatus.Success)
            {
                DropOldDatabase(sqlConnection, postBuildResult.UseAbSwap, postBuildResult.LiveDatabaseName);
            }
        }

        private static void DropDatabaseIfItExists(IDBModificationConnection connection, string databaseName)
        {
            // The existence check lets a drop be requested for a database that was never created.
            if (connection.DatabaseExists(databaseName))
            {
                connection.DatabaseDrop(databaseName, true);
            }
        }

        private static void DropOldDatabase(IDBModificationConnection sqlConnection, bool usedABSwap, string oldDatabaseName)
        {
            // With A/B swap the old live name itself is dropped; otherwise both suffixed copies
            // are, so live name "Main" drops "Main_A" and "Main_B".
            if (usedABSwap)
                DropDatabaseIfItExists(sqlConnection, oldDatabaseName);
            else
            {
                DropDatabaseIfItExists(sqlConnection, oldDatabaseName + "_A");
                DropDatabaseIfItExists(sqlConnection, oldDatabaseName + "_B");
            }
        }
    }
}
