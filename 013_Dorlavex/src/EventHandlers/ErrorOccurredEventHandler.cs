/*
 * Passes ErrorOccurredEvent details (the exception, extra detail, URL and browser) to the
 * application error logger. The logger is wrapped in Lazy, so it is created only when the first
 * error is handled.
 */
using System;
using Dorlavex.Master.Events;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.EventBus;

namespace Dorlavex.EventHandlers
{
    public class ErrorOccurredEventHandler : IEventHandler
    {
        public ErrorOccurredEventHandler(Lazy<IApplicationErrorLogger> lazyErrorLogger)
        {
            this.LazyErrorLogger = lazyErrorLogger;
        }

        private Lazy<IApplicationErrorLogger> LazyErrorLogger { get; set; }

        public void Handle(IEvent theEvent)
        {
            // The 'as' cast passes null to the typed overload for any other event type.
            this.Handle(theEvent as ErrorOccurredEvent);
        }
        public void Handle(ErrorOccurredEvent errorOccurredEvent)
        {
            this.LazyErrorLogger.Value.Log(errorOccurredEvent.Exception, errorOccurredEvent.AdditionalDetail, errorOccurredEvent.Url, errorOccurredEvent.Browser);
        }
    }
}
