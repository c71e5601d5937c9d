/*
 * Logs each failed attempt of a retried API method at info level, including the retry delay and
 * the exception text.
 */
using System;
using Dorlavex.Sync.Client.Events;
using Shared.EventBus;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    internal class ApiMethodAttemptExceptionOccurredEventHandler : LoggingHandler
    {
        public ApiMethodAttemptExceptionOccurredEventHandler(ILogger logger) : base(logger)
        {
        }

        public override void Handle(IEvent theEvent)
        {
            Handle(theEvent as ApiMethodAttemptExceptionOccurredEvent);
        }

        public void Handle(ApiMethodAttemptExceptionOccurredEvent theEvent)
        {
            // A mismatched event type arrives as null after the cast and is rejected here.
            if (theEvent == null) throw new ArgumentNullException("theEvent");

            // Example: attempt 2 of 5 with a 30-second NextAttempt gives "Exception on attempt 2
            // out of 5. Will retry after 30 seconds." and then the exception message on the next
            // line.
            var message = $"Exception on attempt {theEvent.AttemptNumber} out of {theEvent.MaximumAttempts}. " +
                          $"Will retry after {theEvent.NextAttempt.TotalSeconds} seconds." +
                          Environment.NewLine +
                          theEvent.Exception.Message;
            Logger.Info(message);
        }
    }
}
