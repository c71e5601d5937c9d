using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client.ColumnInfoDetection.DbColumnResolution
{
    /// <summary>
    /// Works out the columns (names and sync data types) a SQL query returns.
    /// Throws ColumnResolutionFailedException when it cannot.
    /// </summary>
    public interface IDbColumnResolver
    {
        Task<List<Column>> Resolve(string sql);
    }
}
