using System;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain
{
    /// <summary>
    /// One database session shared by the handlers and repositories of a lifetime scope. Sessions
    /// nest: each BeginAsync must be closed by one Commit or Rollback, and only the outermost
    /// Commit makes the work permanent.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        Task BeginAsync();

        void Commit();

        /// <summary>
        /// Runs the function in a nested session, committing it on success and rolling it back
        /// (then rethrowing) on an exception.
        /// </summary>
        Task InvokeInSessionAsync(Func<Task> function);

        Task<T> InvokeInSessionAsync<T>(Func<Task<T>> function);

        void Rollback();
    }
}
