/*
 * Mutable event message describing an error, with optional exception, URL, browser and extra
 * detail.
 */
using System;
using Shared.EventBus;

namespace Dorlavex.Master.Events;

public class ErrorOccurredEvent : IEvent
{
    /// <summary>
    /// Leaves Moment at default(DateTime) and Subdomain null.
    /// </summary>
    public ErrorOccurredEvent()
    {
    }

    /// <summary>
    /// When no moment is passed, the current UTC time is used.
    /// </summary>
    public ErrorOccurredEvent(string subdomain, DateTime? moment = null)
    {
        Subdomain = subdomain;
        Moment = moment ?? DateTime.UtcNow;
    }

    public string AdditionalDetail { get; set; }
    public string Browser { get; set; }
    public Exception Exception { get; set; }
    public DateTime Moment { get; set; }
    public string Subdomain { get; set; }
    public string Url { get; set; }
}
