using System;
using Dorlavex.Hubs;
using Dorlavex.Models.Notifications;
using Dorlavex.Sync.Server.Events;
using Shared.EventBus;

namespace Dorlavex.EventHandlers
{
    /// <summary>
    /// Handles a status change to a source or item during a sync and sends this info to the respective signalr hubs
    /// </summary>
    public class SyncItemStatusChangedEventSignalRHandler
        : IEventHandler
    {
        public static void Handle(SyncItemStatusChangedEvent theEvent)
        {
            // The group is keyed by subdomain and item, so only clients watching that item in that
            // tenant get the notice.
            var syncItemGroupName = HubUtilities.GetSyncItemGroupName(theEvent.Subdomain, theEvent.ItemID);
            var syncItemNotification = new SyncItemNotification
            {
                SourceID = theEvent.SourceID,
                ItemID = theEvent.ItemID,
                Status = theEvent.Status,
                Moment = theEvent.LatestEndDate ?? DateTime.UtcNow,
                Message = theEvent.Message
            };
            HubNotification<SyncItemHub>.Send(syncItemNotification, syncItemGroupName);
        }

        public void Handle(IEvent theEvent) => Handle(theEvent as SyncItemStatusChangedEvent);
    }
}
