using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain;

namespace Dorlavex.Rebates.Data
{
    /// <summary>
    /// The unit of work as the repositories see it: the session control of IUnitOfWork plus Dapper
    /// calls that run on the session's connection and transaction. Call them inside a session.
    /// </summary>
    public interface ISqlUnitOfWork : IUnitOfWork
    {
        Task ExecuteAsync(string sql, object param = null);

        Task<T> ExecuteScalarAsync<T>(string sql, object param = null);

        Task<IEnumerable<object>> QueryAsync(string sql, object param = null);

        Task<IEnumerable<T>> QueryAsync<T>(string sql, object param = null);

        Task<T> QueryFirstOrDefaultAsync<T>(string sql, object param = null);

        Task<T> QuerySingleAsync<T>(string sql, object param = null);
    }
}
