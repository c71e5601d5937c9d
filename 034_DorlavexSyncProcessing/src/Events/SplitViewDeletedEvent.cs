/*
 * Event carrying a split view's item ID and its EFSource, both set in the constructor and
 * read-only afterwards; Subdomain is always an empty string.
 */
using Newtonsoft.Json;
using Dorlavex.Sync.Entities;
using Shared.EventBus;

namespace Dorlavex.Sync.Processing.Events
{
    public class SplitViewDeletedEvent : IEvent
    {
        public string Subdomain => string.Empty;

        public SplitViewDeletedEvent(int itemID, EFSource efSource)
        {
            ItemID = itemID;
            Source = efSource;
        }

        public int ItemID { get; }

        public EFSource Source { get; }
    }
}
