namespace Shared.CQS
{
    /// <summary>
    /// Marks a command object.
    /// </summary>
    public interface ICommand
    {
    }
}
