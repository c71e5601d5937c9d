namespace Shared.EventBus.EventInterfaces
{
    /// <summary>
    /// Published when a sync source finishes syncing.
    /// </summary>
    public interface ISyncSourceSyncEndedEvent : IEvent
    {
        string SourceName { get; }
    }
}
