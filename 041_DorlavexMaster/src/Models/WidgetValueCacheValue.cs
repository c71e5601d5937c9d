using System;

namespace Dorlavex.Master.Models;

/// <summary>
/// A represents the Payload as data, with a Moment representing
/// the last time data was refreshed.
/// </summary>
public record WidgetValueCacheValue(string Payload, DateTime Moment);
