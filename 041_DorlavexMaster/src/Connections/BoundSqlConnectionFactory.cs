/*
 * Hands out connections for one connection string fixed at construction. Because a single instance
 * can serve the master, bound, rebates and CRM factory interfaces, all of them then target the
 * same string.
 */
using JetBrains.Annotations;
using Dorlavex.Master.Contexts;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class BoundSqlConnectionFactory : IMasterSqlConnectionFactory, IBoundSqlConnectionFactory, IRebatesSqlConnectionFactory, ICRMSqlConnectionFactory
    {
        public BoundSqlConnectionFactory(string connectionString,
                                              IWrappedSqlConnectionFactory wrappedSqlConnectionFactory)
        {
            ConnectionString = connectionString;
            WrappedSqlConnectionFactory = wrappedSqlConnectionFactory;
        }

        private string ConnectionString { get; }
        private IWrappedSqlConnectionFactory WrappedSqlConnectionFactory { get; }

        /// <summary>
        /// A new connection is created on every call and is not kept, so the caller must dispose
        /// it.
        /// </summary>
        public IWrappedSqlConnection CreateSqlConnection()
        {
            return WrappedSqlConnectionFactory.CreateSqlConnection(ConnectionString);
        }
    }
}
