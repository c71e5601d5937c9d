namespace Shared.EventBus.EventInterfaces
{
    /// <summary>
    /// Published when a sync item has received new data.
    /// </summary>
    public interface ISyncItemUpdatedEvent : IEvent
    {
        string Subdomain { get; }
        int SourceID { get; }
        string SourceName { get; }
        int ItemID { get; }
        string ItemName { get; }
    }
}
