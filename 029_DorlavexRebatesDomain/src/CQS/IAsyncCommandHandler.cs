using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CQS
{
    /// <summary>
    /// Handles one kind of command that returns no result.
    /// </summary>
    public interface IAsyncCommandHandler<in TCommand>
    {
        Task HandleAsync(TCommand command);
    }

    /// <summary>
    /// Handles one kind of command and returns its result.
    /// </summary>
    public interface IAsyncCommandHandler<in TCommand, TResult>
    {
        Task<TResult> HandleAsync(TCommand command);
    }
}
