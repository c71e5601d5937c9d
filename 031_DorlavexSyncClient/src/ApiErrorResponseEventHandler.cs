/*
 * Writes one error-level log line for each failed API response delivered as an
 * ApiErrorResponseEvent. The public Handle narrows the general event, and the private overload
 * checks it, formats it and logs it.
 */
using System;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal class ApiErrorResponseEventHandler : LoggingHandler
    {
        public ApiErrorResponseEventHandler(ILogger logger) : base(logger)
        {
        }
        
        public override void Handle(IEvent theEvent)
        {
            Handle(theEvent as ApiErrorResponseEvent);
        }

        private void Handle(ApiErrorResponseEvent theEvent)
        {
            // Any other event type casts to null here, so registering this handler for the wrong
            // event throws ArgumentNullException.
            if (theEvent == null) throw new ArgumentNullException("theEvent");
        
            var logMessage = $"{theEvent.HttpMethod?.ToUpperInvariant()} {theEvent.RequestUri} {(int)theEvent.StatusCode} {theEvent.StatusCode} {theEvent.Message} {theEvent.ResponseContent}";
            
            Logger.Error(logMessage);
        }
    }
}
