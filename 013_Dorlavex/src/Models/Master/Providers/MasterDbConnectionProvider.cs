/*
 * Wraps a new master SQL connection on each call, either from DorlavexMaster's parameterless
 * SqlConnection or from a supplied connection string; in the shown callers, the caller disposes
 * the wrapper.
 */
using Shared.Sql.Connection;

namespace Dorlavex.Models.Master.Providers
{
    public class MasterDbConnectionProvider : IMasterDbConnectionProvider
    {
        public IWrappedSqlConnection NewWrappedDbConnection()
        {
            return new WrappedSqlConnection(DorlavexMaster.SqlConnection());
        }

        public IWrappedSqlConnection NewWrappedDbConnection(string connectionString)
        {
            return new WrappedSqlConnection(DorlavexMaster.SqlConnection(connectionString));
        }
    }
}
