/*
 * Payload-free event type for the event bus; its Subdomain always returns an empty string.
 */
using Shared.EventBus;

namespace Dorlavex.Sync.DataLoad.Events
{
    public class SyncSnapshotUpdatedEvent : IEvent
    {
        public string Subdomain => string.Empty;

        public SyncSnapshotUpdatedEvent()
        {
        }
    }
}
