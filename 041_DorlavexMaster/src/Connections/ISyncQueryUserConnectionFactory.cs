/*
 * Creates a wrapped SQL connection, taking a flag about falling back to a full connection.
 */
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    public interface ISyncQueryUserConnectionFactory
    {
        IWrappedSqlConnection CreateSqlConnection(bool fallBackToFullConnection);
    }
}
