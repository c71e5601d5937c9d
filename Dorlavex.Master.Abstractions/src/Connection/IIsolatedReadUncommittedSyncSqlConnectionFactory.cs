using Shared.Sql.Connection;

namespace Dorlavex.Master.Abstractions.Connection
{
    /// <summary>
    /// Opens read-uncommitted connections to the sync database.
    /// </summary>
    public interface IIsolatedReadUncommittedSyncSqlConnectionFactory
    {
        IWrappedSqlConnection CreateSqlConnection();
    }
}
