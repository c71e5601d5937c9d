/*
 * One operation scoped to a database ID, taking master connection details and an optional
 * subdomain.
 */
using Dorlavex.Models.Master;

namespace Dorlavex.Hangfire
{
    public interface IAlertCache
    {
        void DeleteAndQueueAllForDatabase(string masterSqlConnectionString, DorlavexMaster master, int databaseID, string subdomain = null);
    }
}
