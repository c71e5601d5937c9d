/*
 * Event describing an exception on one attempt of an API call, with the attempt number, the
 * attempt limit and the delay before the next try.
 */
using Shared.EventBus;
using System;

namespace Dorlavex.Sync.Client.Events
{
    public class ApiMethodAttemptExceptionOccurredEvent : IEvent
    {
        public int AttemptNumber { get; set; }
        public Exception Exception { get; set; }
        public int MaximumAttempts { get; set; }
        public TimeSpan NextAttempt { get; set; }
        public string Subdomain { get; set; }
    }
}
