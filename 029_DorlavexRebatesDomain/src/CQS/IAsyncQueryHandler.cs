using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CQS
{
    /// <summary>
    /// Handles a query that takes no input.
    /// </summary>
    public interface IAsyncQueryHandler<TResult>
    {
        Task<TResult> HandleAsync();
    }

    /// <summary>
    /// Handles one kind of query object and returns its result.
    /// </summary>
    public interface IAsyncQueryHandler<in TQuery, TResult>
        where TQuery : IQuery<TResult>
    {
        Task<TResult> HandleAsync(TQuery query);
    }
}
