namespace Shared.EventBus
{
    /// <summary>
    /// Handles any event it is subscribed to; the handler checks the event's type itself.
    /// </summary>
    public interface IEventHandler
    {
        void Handle(IEvent theEvent);
    }
}
