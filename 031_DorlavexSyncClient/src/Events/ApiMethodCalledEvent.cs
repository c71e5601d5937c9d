/*
 * Event recording the HTTP method and URI of an API call as it is made.
 */
using Shared.EventBus;

namespace Dorlavex.Sync.Client.Events
{
    public class ApiMethodCalledEvent : IEvent
    {
        public string HttpMethod { get; set; }
        public string RequestUri { get; set; }
        public string Subdomain { get; set; }
    }
}
