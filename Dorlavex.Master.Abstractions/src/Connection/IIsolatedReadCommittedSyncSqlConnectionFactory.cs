using Shared.Sql.Connection;

namespace Dorlavex.Master.Abstractions.Connection
{
    /// <summary>
    /// Opens read-committed connections to the sync database.
    /// </summary>
    public interface IIsolatedReadCommittedSyncSqlConnectionFactory : IBoundSqlConnectionFactory
    {
    }
}
