/*
 * Holds one connection per instance for a fixed connection string. The first read of
 * WrappedSqlConnection creates it and later reads return that same connection. Dispose disposes it
 * only if it was ever created.
 */
using JetBrains.Annotations;
using Dorlavex.Master.Contexts;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class SqlConnectionCache : IMasterSqlConnectionCache, IRebatesSqlConnectionCache, ICRMSqlConnectionCache
    {
        public SqlConnectionCache(string connectionString,
                                  IWrappedSqlConnectionFactory wrappedSqlConnectionFactory)
        {
            ConnectionString = connectionString;
            WrappedSqlConnectionFactory = wrappedSqlConnectionFactory;
        }

        /// <summary>
        /// The ??= pattern stores the first created connection in the field, so the factory is not
        /// called again while the field is set.
        /// </summary>
        public IWrappedSqlConnection WrappedSqlConnection => _wrappedSqlConnection ?? (_wrappedSqlConnection = WrappedSqlConnectionFactory.CreateSqlConnection(ConnectionString));

        private string ConnectionString { get; }
        private IWrappedSqlConnectionFactory WrappedSqlConnectionFactory { get; }
        private IWrappedSqlConnection _wrappedSqlConnection;

        public void Dispose()
        {
            _wrappedSqlConnection?.Dispose();
        }
    }
}
