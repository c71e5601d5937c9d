namespace Dorlavex.Rebates.Domain.CQS
{
    /// <summary>
    /// Handles one kind of command synchronously.
    /// </summary>
    public interface ICommandHandler<in TCommand>
    {
        void Handle(TCommand command);
    }
}
