/*
 * Looks up a database's name by its ID in the master Databases table, opening a new SQL connection
 * for each call; if several rows share the ID, the row with the latest LastVerified wins.
 */
using Dorlavex.Master;
using Shared.Extensions;
using System.Data.SqlClient;

namespace Dorlavex.Controllers.Handlers
{
    public class DatabaseUtilities
    {
        public static string GetNameFromID(int databaseId, MasterContext master)
        {
            var db = "";
            using (var connection = new SqlConnection(master.MasterConnectionString))
            {
                connection.Open();
                db = connection.String("select top (1) [Name] from [Databases] where [ID] = @databaseId ORDER BY [LastVerified] DESC", new SqlParameter("@databaseId", databaseId));
            }
            return db;
        }
    }
}
