/*
 * Satisfies IEventBus by doing nothing: subscriptions are not kept, and notified or published
 * events reach no handler.
 */
namespace Shared.EventBus
{
    /// <summary>
    /// An <see cref="IEventBus"/> that drops every event.
    /// </summary>
    public class NullEventBus : IEventBus
    {
        public void Subscribe<TEvent>(IEventHandler handler) where TEvent : IEvent { }
        public void Subscribe<TEvent>(IEventHandler<TEvent> handler) where TEvent : IEvent { }
        /// <summary>
        /// Events are dropped without being checked.
        /// </summary>
        public void Notify<TEvent>(TEvent theEvent) where TEvent : IEvent { }
        public void Publish<TEvent>(TEvent theEvent) where TEvent : IEvent { }
    }
}
