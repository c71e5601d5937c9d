/*
 * Creates a new IsolatedReadCommittedSqlConnection for each connection string requested. Nothing
 * is kept, so the caller owns each one.
 */
using Dorlavex.Master.Contexts;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    public class IsolatedReadCommittedSqlConnectionFactory : IIsolatedReadCommittedSqlConnectionFactory
    {
        public IWrappedSqlConnection CreateSqlConnection(string connectionString)
        {
            return new IsolatedReadCommittedSqlConnection(connectionString);
        }
    }
}
