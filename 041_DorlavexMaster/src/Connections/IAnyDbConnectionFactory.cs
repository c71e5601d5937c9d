/*
 * Creates a wrapped SQL connection to a database given by its name.
 */
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    public interface IAnyDbConnectionFactory
    {
        IWrappedSqlConnection CreateSqlConnection(string databaseName);
    }
}
