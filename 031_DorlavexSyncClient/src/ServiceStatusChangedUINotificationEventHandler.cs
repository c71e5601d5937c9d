/*
 * Forwards service status changes to a UI-side handler. For each event it asks the provider for
 * the current handler delegate and hands it to the dispatcher along with the event's NextCheck,
 * without waiting for the handler to run.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    class ServiceStatusChangedUINotificationEventHandler : IEventHandler
    {
        public ServiceStatusChangedUINotificationEventHandler(Func<EventHandler<DateTimeArg>> serviceUnavailableHandlersProvider,
            ITaskBasedDispatcher taskBasedDispatcher)
        {
            ServiceUnavailableHandlersProvider = serviceUnavailableHandlersProvider;
            TaskBasedDispatcher = taskBasedDispatcher;
        }

        Func<EventHandler<DateTimeArg>> ServiceUnavailableHandlersProvider { get; set; }
        ITaskBasedDispatcher TaskBasedDispatcher { get; }

        public void Handle(IEvent theEvent)
        {
            Handle(theEvent as ServiceStatusChangedEvent);
        }

        public void Handle(ServiceStatusChangedEvent serviceStatusChangedEvent)
        {
            // The provider is called per event, so the delegate in use is whatever it returns at
            // that moment. Maybe.From wraps a null delegate as no value, leaving the dispatcher to
            // decide what to do without one.
            var destinationEventHandler = ServiceUnavailableHandlersProvider();

            TaskBasedDispatcher.DispatchAndForget(Maybe<EventHandler<DateTimeArg>>.From(destinationEventHandler), new DateTimeArg(serviceStatusChangedEvent.NextCheck));
        }
    }
}
