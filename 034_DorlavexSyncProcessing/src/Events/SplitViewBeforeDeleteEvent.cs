/*
 * Event carrying the EFItem for a split view that is about to be deleted; Subdomain is always an
 * empty string.
 */
using Newtonsoft.Json;
using Dorlavex.Sync.Entities;
using Shared.EventBus;

namespace Dorlavex.Sync.Processing.Events
{
    public class SplitViewBeforeDeleteEvent : IEvent
    {
        public string Subdomain => string.Empty;

        public SplitViewBeforeDeleteEvent(EFItem item)
        {
            Item = item;
        }

        public EFItem Item { get; }
    }
}
