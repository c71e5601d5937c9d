/*
 * Event carrying the details of an API request that received an error response, including its
 * status code and response body.
 */
using Shared.EventBus;
using System.Net;

namespace Dorlavex.Sync.Client.Events
{
    public class ApiErrorResponseEvent : IEvent
    {
        public string HttpMethod { get; set; }
        public string RequestUri { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string ResponseContent { get; set; }
        public string Subdomain { get; set; }
    }
}
