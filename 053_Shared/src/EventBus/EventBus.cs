/*
 * Delivers events to handlers within the process. Subscribers register for an event type, and
 * publishing runs, in subscription order, every handler whose registered type the event is an
 * instance of. Subscriptions are kept in one list guarded by a lock, which is held only to add or
 * to copy, never while handlers run. Whether a logger was given to the constructor decides whether
 * a failing handler stops delivery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Logging.Logger.ApplicationErrors;

namespace Shared.EventBus
{
    /// <summary>
    /// The in-process <see cref="IEventBus"/>. Handlers run synchronously on the publishing thread.
    /// With an error logger, a handler that throws is logged and the remaining handlers still run;
    /// without one, the exception reaches the publisher.
    /// </summary>
    public class EventBus : IEventBus
    {
        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public EventBus()
        {
        }

        public EventBus(Lazy<IApplicationErrorLogger> errorLogger)
        {
            ErrorLogger = errorLogger;
        }

        /// <summary>
        /// A null logger gives a null ErrorLogger, so this overload then behaves like the
        /// parameterless one.
        /// </summary>
        public EventBus(IApplicationErrorLogger errorLogger)
            : this(errorLogger == null ? null : new Lazy<IApplicationErrorLogger>(() => errorLogger))
        {
        }

        private Lazy<IApplicationErrorLogger> ErrorLogger { get; }

        public void Subscribe<TEvent>(IEventHandler handler) where TEvent : IEvent
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            // The untyped handler receives the event as IEvent.
            Add(typeof(TEvent), handler, e => handler.Handle(e));
        }

        public void Subscribe<TEvent>(IEventHandler<TEvent> handler) where TEvent : IEvent
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            // The cast cannot fail, because Notify only invokes a subscription when the event is
            // an instance of its registered type.
            Add(typeof(TEvent), handler, e => handler.Handle((TEvent)e));
        }

        private void Add(Type eventType, object handler, Action<IEvent> invoke)
        {
            lock (_lock)
            {
                _subscriptions.Add(new Subscription(eventType, handler, invoke));
            }
        }

        public void Publish<TEvent>(TEvent theEvent) where TEvent : IEvent => Notify(theEvent);

        public void Notify<TEvent>(TEvent theEvent) where TEvent : IEvent
        {
            if (theEvent == null) throw new ArgumentNullException(nameof(theEvent));

            List<Subscription> handlers;
            lock (_lock)
            {
                // A copy, so handlers may subscribe while the event is being handled.
                handlers = _subscriptions.Where(s => s.EventType.IsInstanceOfType(theEvent)).ToList();
            }

            foreach (var subscription in handlers)
            {
                if (ErrorLogger == null)
                {
                    subscription.Invoke(theEvent);
                    continue;
                }

                try
                {
                    subscription.Invoke(theEvent);
                }
                catch (Exception ex)
                {
                    // The Lazy logger is created only on the first failure. If its Value is null,
                    // the exception is dropped without being logged.
                    ErrorLogger.Value?.Log(ex, $"Event handler {subscription.Handler.GetType().FullName} failed handling {theEvent.GetType().FullName}.");
                }
            }
        }

        private sealed class Subscription
        {
            public Subscription(Type eventType, object handler, Action<IEvent> invoke)
            {
                EventType = eventType;
                Handler = handler;
                Invoke = invoke;
            }

            public Type EventType { get; }
            public object Handler { get; }
            public Action<IEvent> Invoke { get; }
        }
    }
}
