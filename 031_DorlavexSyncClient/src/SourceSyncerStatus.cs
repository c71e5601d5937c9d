/*
 * One in-progress state and three end states of a source sync.
 */
namespace Dorlavex.Sync.Client
{
    public enum SourceSyncerStatus
    {
        Syncing,
        Cancelled,
        Completed,
        Failed
    }
}
