/*
 * Pairs a fixed connection string with a read-uncommitted isolated factory and hands both to
 * BoundSqlConnectionFactory, adding no members of its own.
 */
using Dorlavex.Master.Abstractions.Connection;

namespace Dorlavex.Master.Connections;

public class BoundIsolatedReadUncommittedBoundSqlConnectionFactory(
    string connectionString,
    IIsolatedReadUncommittedSqlConnectionFactory wrappedSqlConnectionFactory) : BoundSqlConnectionFactory(connectionString, wrappedSqlConnectionFactory), IIsolatedReadUncommittedSyncSqlConnectionFactory;
