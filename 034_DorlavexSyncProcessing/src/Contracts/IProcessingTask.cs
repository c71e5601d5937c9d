/*
 * A message that also names a server partition.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public interface IProcessingTask: IMessage
    {
        string ServerPartition { get; }
    }
}
