/*
 * Payloads published on the sync event bus: action messages, API call attempts and failures, error
 * responses, and service availability changes, each handled by its own subscriber.
 */
using Shared.EventBus;
using System;

namespace Dorlavex.Sync.Client.Events
{
    public class CurrentActionChangedEvent : IEvent
    {
        public string Action { get; set; }
    }

    public class ApiMethodAttemptExceptionOccurredEvent : IEvent
    {
        public Exception Exception { get; set; }
        public int RemainingRetries { get; set; }
    }

    public class ApiMethodCalledEvent : IEvent
    {
        public string Url { get; set; }
    }

    public class ApiErrorResponseEvent : IEvent
    {
        public object ApiError { get; set; }
    }

    /// <summary>
    /// The UI handler reads only ServiceBecameUnavailableAt; the logging handler receives the whole
    /// event.
    /// </summary>
    public class ServiceStatusChangedEvent : IEvent
    {
        public bool? ServiceIsUnavailable { get; set; }
        public DateTime? ServiceBecameUnavailableAt { get; set; }
    }
}
