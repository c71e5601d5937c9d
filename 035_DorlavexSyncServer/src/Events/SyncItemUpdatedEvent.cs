using Shared.EventBus.EventInterfaces;

namespace Dorlavex.Sync.Server.Events
{
    /// <summary>
    /// An item's data changed: its sync session ended successfully.
    /// </summary>
    public class SyncItemUpdatedEvent : ISyncItemUpdatedEvent
    {
        public string Subdomain { get; set; }

        public int SourceID { get; set; }

        public string SourceName { get; set; }

        public int ItemID { get; set; }

        public string ItemName { get; set; }
    }
}
