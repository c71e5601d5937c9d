using System;
using System.Data;
using System.Data.Common;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A connection that can be read from.
    /// </summary>
    public interface IDBQueryableConnection
    {
        DataTable DataTable(string sql, params DbParameter[] parameters);
        DataTable DataTable(string sql, TimeSpan? timeout, params DbParameter[] parameters);
    }
}
