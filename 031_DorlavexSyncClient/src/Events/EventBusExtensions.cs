/*
 * Wraps an action message in a CurrentActionChangedEvent and publishes it on the bus, whose
 * subscribed handler raises and logs it.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.EventBus;
using System;
namespace Dorlavex.Sync.Client.Events
{
    public static class EventBusExtensions
    {
        public static void NotifyCurrentActionChanged(this IEventBus eventBus, string action)
        {
            eventBus.Publish(new CurrentActionChangedEvent() { Action = action });
        }
    }
}
