/*
 * Creates the heartbeat object for a given item or source processing task entity.
 */
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing
{
    public interface IProcessingTaskHeartbeatFactory
    {
        ItemProcessingTaskHeartbeat CreateItemProcessingTaskHeartbeat(EFItemProcessingTask itemProcessingTask);
        SourceProcessingTaskHeartbeat CreateSourceProcessingTaskHeartbeat(EFSourceProcessingTask sourceProcessingTask);
    }
}
