/*
 * Pairs a fixed connection string with a read-committed isolated factory and hands both to
 * BoundSqlConnectionFactory, which supplies all its behaviour.
 */
using Dorlavex.Master.Abstractions.Connection;

namespace Dorlavex.Master.Connections;

public class BoundIsolatedReadCommittedSqlConnectionFactory(
    string connectionString,
    IIsolatedReadCommittedSqlConnectionFactory wrappedSqlConnectionFactory) : BoundSqlConnectionFactory(connectionString, wrappedSqlConnectionFactory), IIsolatedReadCommittedSyncSqlConnectionFactory;
