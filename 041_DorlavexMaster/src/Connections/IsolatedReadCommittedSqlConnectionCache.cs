/*
 * Gives SqlConnectionCache a fixed connection string and a read-committed isolated factory, and
 * exposes the result as ISyncSqlConnectionCache.
 */
using Dorlavex.Master.Abstractions.Connection;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections;

public class IsolatedReadCommittedSqlConnectionCache(
    string connectionString,
    IIsolatedReadCommittedSqlConnectionFactory wrappedSqlConnectionFactory) : SqlConnectionCache(connectionString, wrappedSqlConnectionFactory), ISyncSqlConnectionCache;
