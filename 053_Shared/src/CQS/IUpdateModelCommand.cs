namespace Shared.CQS
{
    /// <summary>
    /// Marks a command that creates or changes one model of the given type.
    /// </summary>
    public interface IUpdateModelCommand<TModel> : ICommand
    {
    }
}
