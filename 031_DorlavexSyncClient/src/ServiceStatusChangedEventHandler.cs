/*
 * Logs each service status change as one info line, adding the next check time when present,
 * converted to local time and formatted as yyyy-MM-dd HH:mm:ss. An event of another type reaches
 * the typed overload as null and raises ArgumentNullException.
 */
using System;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    class ServiceStatusChangedEventHandler : LoggingHandler
    {
        public ServiceStatusChangedEventHandler(ILogger logger) : base(logger)
        {
        }

        public override void Handle(IEvent theEvent)
        {
            Handle(theEvent as ServiceStatusChangedEvent);
        }

        public void Handle(ServiceStatusChangedEvent theEvent)
        {
            if (theEvent == null)
            {
                throw new ArgumentNullException(nameof(theEvent));
            }

            string message = $"Current service status: {theEvent.ServiceStatus}.";
            
            if (theEvent.NextCheck.HasValue)
            {
                message += $" Next check at {theEvent.NextCheck.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")}";
            }

            Logger.Info(message);
        }
    }
}
