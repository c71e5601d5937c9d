/*
 * Creates a new IsolatedReadUncommittedSqlConnection for each connection string requested. Nothing
 * is kept, so the caller owns each one.
 */
using Dorlavex.Master.Contexts;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    public class IsolatedReadUncommittedSqlConnectionFactory : IIsolatedReadUncommittedSqlConnectionFactory
    {
        public IWrappedSqlConnection CreateSqlConnection(string connectionString)
        {
            return new IsolatedReadUncommittedSqlConnection(connectionString);
        }
    }
}
