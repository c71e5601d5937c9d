/*
 * Builds a new event bus with one handler per client event type, and every handler gets the same
 * logger.
 */
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal static class SourceSyncerEventBusFactory
    {
        public static IEventBus CreateEventBusWithHandlers(ILogger logger)
        {
            // Each call creates a separate bus, so subscriptions are never shared between buses.
            var eventBus = new EventBus();
            // Only these four event types have subscribers, and other published events reach no
            // handler here.
            eventBus.Subscribe<ApiMethodAttemptExceptionOccurredEvent>(new ApiMethodAttemptExceptionOccurredEventHandler(logger));
            eventBus.Subscribe<ApiMethodCalledEvent>(new ApiMethodCalledEventHandler(logger));
            eventBus.Subscribe<ApiErrorResponseEvent>(new ApiErrorResponseEventHandler(logger));
            eventBus.Subscribe<ServiceStatusChangedEvent>(new ServiceStatusChangedEventHandler(logger));
            return eventBus;
        }
    }
}
