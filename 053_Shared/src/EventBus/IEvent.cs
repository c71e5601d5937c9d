namespace Shared.EventBus
{
    /// <summary>
    /// Marks a message that is published on an <see cref="IEventBus"/>.
    /// </summary>
    public interface IEvent
    {
    }
}
