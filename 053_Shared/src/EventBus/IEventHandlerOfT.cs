namespace Shared.EventBus
{
    /// <summary>
    /// Handles events of one type.
    /// </summary>
    public interface IEventHandler<in TEvent> where TEvent : IEvent
    {
        void Handle(TEvent event_);
    }
}
