using System;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Holds one CRM database connection for the lifetime of the cache; disposing the cache disposes it.
    /// </summary>
    public interface ICRMSqlConnectionCache : IDisposable
    {
        IWrappedSqlConnection WrappedSqlConnection { get; }
    }
}
