/*
 * Creates wrapped SQL connections, either the default one or one from an explicit connection
 * string.
 */
using Shared.Sql.Connection;

namespace Dorlavex.Models.Master.Providers
{
    public interface IMasterDbConnectionProvider
    {
        IWrappedSqlConnection NewWrappedDbConnection();
        IWrappedSqlConnection NewWrappedDbConnection(string connectionString);
    }
}
