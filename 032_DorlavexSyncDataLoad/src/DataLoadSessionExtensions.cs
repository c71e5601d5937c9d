/*
 * Adds two helpers to a session. One creates its temp table once per session; the other reads the
 * item's ID and name as typed sync values for logging and exception enrichment.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.DataLoad.Item;

namespace Dorlavex.Sync.DataLoad
{
    internal static class DataLoadSessionExtensions
    {
        public static void CreateTempTableIfNeeded(this DataLoadSession session, Shared.Sql.Connection.IWrappedSqlConnection sqlConnection)
        {
            if (!session.HasTempTableCreated)
            {
                // Dropping first clears any leftover table of the same definition so the create
                // does not collide with it. The flag set afterwards stops later calls from
                // recreating the table and losing its staged rows.
                var dropTempTableStep = new DropTableStep(sqlConnection, session.TempTableDef);
                dropTempTableStep.Execute();
                var createTempTableStep = new CreateTempTableStep(sqlConnection, session.TempTableDef);
                createTempTableStep.Execute();
                session.TrackTempTableCreated();
            }
        }

        public static (SyncItemId ItemID, SyncItemName ItemName) GetItemDetails(this DataLoadSession session)
        {
            return ((SyncItemId)session.Item.ID, (SyncItemName)session.Item.Name);
        }
    }
}
