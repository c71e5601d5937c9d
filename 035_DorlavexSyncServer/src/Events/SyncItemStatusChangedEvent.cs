using System;
using Shared.EventBus;

namespace Dorlavex.Sync.Server.Events
{
    /// <summary>
    /// An item's sync session ended ("Available") or failed ("Failed", with Message).
    /// </summary>
    public class SyncItemStatusChangedEvent : IEvent
    {
        public string Subdomain { get; set; }

        public int SourceID { get; set; }

        public int ItemID { get; set; }

        public string Status { get; set; }

        public DateTime? LatestEndDate { get; set; }

        public string Message { get; set; }
    }
}
