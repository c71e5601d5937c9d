using System;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Holds one Sync database connection for the lifetime of the cache; disposing the cache disposes it.
    /// </summary>
    public interface ISyncSqlConnectionCache : IDisposable
    {
        IWrappedSqlConnection WrappedSqlConnection { get; }
    }
}
