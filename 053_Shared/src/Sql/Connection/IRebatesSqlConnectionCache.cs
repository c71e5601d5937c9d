using System;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Holds one Rebates database connection for the lifetime of the cache; disposing the cache disposes it.
    /// </summary>
    public interface IRebatesSqlConnectionCache : IDisposable
    {
        IWrappedSqlConnection WrappedSqlConnection { get; }
    }
}
