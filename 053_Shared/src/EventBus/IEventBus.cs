namespace Shared.EventBus
{
    /// <summary>
    /// An in-process publish/subscribe bus: handlers subscribe to an event type and are called,
    /// in subscription order, for each event of that type (or a derived type) that is published.
    /// </summary>
    public interface IEventBus
    {
        void Subscribe<TEvent>(IEventHandler handler) where TEvent : IEvent;
        void Subscribe<TEvent>(IEventHandler<TEvent> handler) where TEvent : IEvent;
        void Notify<TEvent>(TEvent theEvent) where TEvent : IEvent;
        void Publish<TEvent>(TEvent theEvent) where TEvent : IEvent;
    }
}
