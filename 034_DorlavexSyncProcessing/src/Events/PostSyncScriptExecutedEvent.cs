/*
 * Event with no payload; its Subdomain is always an empty string.
 */
using Newtonsoft.Json;
using Shared.EventBus;

namespace Dorlavex.Sync.Processing.Events
{
    public class PostSyncScriptExecutedEvent : IEvent
    {
        public string Subdomain => string.Empty;
    }
}
