using System;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Holds one Cloud database connection for the lifetime of the cache; disposing the cache disposes it.
    /// </summary>
    public interface ICloudSqlConnectionCache : IDisposable
    {
        IWrappedSqlConnection WrappedSqlConnection { get; }
    }
}
