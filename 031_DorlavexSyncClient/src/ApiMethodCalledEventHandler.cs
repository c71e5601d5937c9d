/*
 * Logs each outgoing API call as its HTTP method and request URI when an ApiMethodCalledEvent
 * arrives.
 */
using System;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal class ApiMethodCalledEventHandler : LoggingHandler
    {
        public ApiMethodCalledEventHandler(ILogger logger) : base(logger)
        {
        }
        
        public override void Handle(IEvent theEvent)
        {
            Handle(theEvent as ApiMethodCalledEvent);
        }

        private void Handle(ApiMethodCalledEvent theEvent)
        {
            if (theEvent == null) throw new ArgumentNullException("theEvent");

            // Example: "get" and a URI give "GET <uri>". A null HttpMethod leaves only a leading
            // space before the URI.
            var logMessage = $"{theEvent.HttpMethod?.ToUpperInvariant()} {theEvent.RequestUri}";
            Logger.Info(logMessage);
        }
    }
}
