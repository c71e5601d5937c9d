/*
 * Event bus handlers used by DataSourceSyncer: one raises action text to UI subscribers and logs
 * it, four log API and service events at fixed levels, and one raises service-unavailable times to
 * UI subscribers. Handlers that reach UI subscribers take a function that returns the current
 * delegate, call it on each Handle, and dispatch with a null sender. The Logger setters let the
 * owner redirect logging for each synced group.
 */
using Dorlavex.Sync.CrossRuntime.Constants;
using Shared;
using Shared.EventBus;
using Shared.Localization;
using Shared.Logging.Logger;
using System;

namespace Dorlavex.Sync.Client.Events
{
    public class CurrentActionChangedDelegatingHandler : IEventHandler<CurrentActionChangedEvent>
    {
        /// <summary>
        /// Any null argument throws ArgumentNullException.
        /// </summary>
        public CurrentActionChangedDelegatingHandler(Func<EventHandler<StringArg>> currentActionChangedEvenHandlerDelegate, ITaskBasedDispatcher synchronizingDispatcher, ILogger logger)
        {
            CurrentActionChangedEventHandlerDelegate = currentActionChangedEvenHandlerDelegate ?? throw new ArgumentNullException();
            SynchronizingDispatcher = synchronizingDispatcher ?? throw new ArgumentNullException();
            Logger = logger ?? throw new ArgumentNullException();
        }

        private Func<EventHandler<StringArg>> CurrentActionChangedEventHandlerDelegate { get; }
        private ITaskBasedDispatcher SynchronizingDispatcher { get; }
        public ILogger Logger { get; set; }

        /// <summary>
        /// Subscribers are read at handle time and skipped when there are none; the Debug log entry
        /// is written either way.
        /// </summary>
        public void Handle(CurrentActionChangedEvent event_)
        {
            var currentActionChangedHandlers = CurrentActionChangedEventHandlerDelegate();
            if (currentActionChangedHandlers != null)
            {
                SynchronizingDispatcher.DispatchAndForget(
                    new EventHandler<StringArg>((object sender, StringArg args) => currentActionChangedHandlers(null, args)),
                    new StringArg(event_.Action));
            }
            Logger.Log(event_, LogLevel.Debug, default);
        }
    }

    public class ApiMethodAttemptExceptionOccurredEventHandler : IEventHandler<ApiMethodAttemptExceptionOccurredEvent>
    {
        public ApiMethodAttemptExceptionOccurredEventHandler(ILogger logger)
        {
            Logger = logger ?? throw new ArgumentNullException();
        }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Retry attempts that fail are logged at Warn, calls at Info, and error responses and
        /// status changes at Error.
        /// </summary>
        public void Handle(ApiMethodAttemptExceptionOccurredEvent event_)
        {
            Logger.Log(event_, LogLevel.Warn, default);
        }
    }

    public class ApiMethodCalledEventHandler : IEventHandler<ApiMethodCalledEvent>
    {
        public ApiMethodCalledEventHandler(ILogger logger)
        {
            Logger = logger ?? throw new ArgumentNullException();
        }

        public ILogger Logger { get; set; }

        public void Handle(ApiMethodCalledEvent event_)
        {
            Logger.Log(event_, LogLevel.Info, default);
        }
    }

    public class ApiErrorResponseEventHandler : IEventHandler<ApiErrorResponseEvent>
    {
        public ApiErrorResponseEventHandler(ILogger logger)
        {
            Logger = logger ?? throw new ArgumentNullException();
        }

        public ILogger Logger { get; set; }

        public void Handle(ApiErrorResponseEvent event_)
        {
            Logger.Log(event_, LogLevel.Error, default);
        }
    }

    public class ServiceStatusChangedEventHandler : IEventHandler<ServiceStatusChangedEvent>
    {
        public ServiceStatusChangedEventHandler(ILogger logger)
        {
            Logger = logger ?? throw new ArgumentNullException();
        }

        public ILogger Logger { get; set; }

        public void Handle(ServiceStatusChangedEvent event_)
        {
            Logger.Log(event_, LogLevel.Error, default);
        }
    }

    public class ServiceStatusChangedUINotificationEventHandler : IEventHandler<ServiceStatusChangedEvent>
    {
        public ServiceStatusChangedUINotificationEventHandler(Func<EventHandler<DateTimeArg>> eventHandlerDelegate, ITaskBasedDispatcher synchronizingDispatcher)
        {
            EventHandlerDelegate = eventHandlerDelegate ?? throw new ArgumentNullException();
            SynchronizingDispatcher = synchronizingDispatcher ?? throw new ArgumentNullException();
        }

        public Func<EventHandler<DateTimeArg>> EventHandlerDelegate { get; }
        public ITaskBasedDispatcher SynchronizingDispatcher { get; }

        /// <summary>
        /// Forwards only ServiceBecameUnavailableAt, which may be null, and does nothing when no
        /// one subscribes.
        /// </summary>
        public void Handle(ServiceStatusChangedEvent event_)
        {
            var eventHandlers = EventHandlerDelegate();
            if (eventHandlers != null)
            {
                SynchronizingDispatcher.DispatchAndForget(
                    new EventHandler<DateTimeArg>((object sender, DateTimeArg args) => eventHandlers(null, args)),
                    new DateTimeArg(event_.ServiceBecameUnavailableAt));
            }
        }
    }
}
