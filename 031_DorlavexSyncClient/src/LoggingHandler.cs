/*
 * Base class for event handlers that only log, giving subclasses a Logger and requiring a Handle
 * override.
 */
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal abstract class LoggingHandler : IEventHandler
    {
        public LoggingHandler(ILogger logger)
        {
            Logger = logger;
        }
        
        /// <summary>
        /// The setter is public, so the logger can be replaced after construction, while reading it
        /// is limited to subclasses.
        /// </summary>
        public ILogger Logger { protected get; set; }

        public abstract void Handle(IEvent theEvent);
    }
}
