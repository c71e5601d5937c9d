namespace Shared.CQS
{
    /// <summary>
    /// Handles one kind of command. Commands change state and return nothing.
    /// </summary>
    public interface ICommandHandler<TCommand>
    {
        void Handle(TCommand command);
    }
}
