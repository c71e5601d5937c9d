/*
 * Logs every change of the current action and forwards its description to EventHandler<StringArg>
 * subscribers. The dispatcher runs those subscribers without the bus handler waiting for them.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal class CurrentActionChangedDelegatingHandler : LoggingHandler
    {
        public CurrentActionChangedDelegatingHandler(Func<EventHandler<StringArg>> actionChangedHandlersProvider, ITaskBasedDispatcher taskBasedDispatcher, ILogger logger) : base(logger)
        {
            ActionChangedHandlersProvider = actionChangedHandlersProvider;
            TaskBasedDispatcher = taskBasedDispatcher;
        }
        
        private Func<EventHandler<StringArg>> ActionChangedHandlersProvider { get; }

        private ITaskBasedDispatcher TaskBasedDispatcher { get; }

        public override void Handle(IEvent theEvent)
        {
            Handle(theEvent as CurrentActionChangedEvent);
        }

        public void Handle(CurrentActionChangedEvent theEvent)
        {
            if (theEvent == null) throw new ArgumentNullException("theEvent");
            Logger.Info(theEvent.NewActionDescription);
            // The provider is invoked on every event, so the subscriber delegate is read when the
            // event arrives rather than being fixed at construction.
            var handlers = ActionChangedHandlersProvider();
            // Fire-and-forget dispatch means a slow or failing subscriber does not hold up the
            // event bus thread.
            TaskBasedDispatcher.DispatchAndForget(handlers, new StringArg(theEvent.NewActionDescription));
        }
    }
}
