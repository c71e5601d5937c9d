/*
 * Event announcing a new description of the current action, plus an extension method that lets any
 * event bus publish it from a plain string.
 */
using Shared.EventBus;

namespace Dorlavex.Sync.Client.Events
{
    internal class CurrentActionChangedEvent : IEvent
    {
        public CurrentActionChangedEvent(string newActionDescription)
        {
            NewActionDescription = newActionDescription;
        }

        public string Subdomain { get; }
        public string NewActionDescription { get; }
    }

    internal static class EventBusExtensions
    {
        /// <summary>
        /// Wraps the text in a new event and sends it to the bus.
        /// </summary>
        public static void NotifyCurrentActionChanged(this IEventBus eventBus, string newActionText)
        {
            eventBus.Notify<CurrentActionChangedEvent>(
                new CurrentActionChangedEvent(newActionText)
            );
        }
    }
}
