using System;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Holds one Master database connection for the lifetime of the cache; disposing the cache disposes it.
    /// </summary>
    public interface IMasterSqlConnectionCache : IDisposable
    {
        IWrappedSqlConnection WrappedSqlConnection { get; }
    }
}
