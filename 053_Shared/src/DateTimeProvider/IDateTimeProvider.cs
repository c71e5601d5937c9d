using System;

namespace Shared.DateTimeProvider
{
    /// <summary>
    /// The current time, injectable so that callers can be tested at a fixed moment.
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime GetDateTimeUtcNow();
        DateTimeOffset GetDateTimeOffsetUtcNow();

        /// <summary>
        /// The current wall-clock time in the given time zone.
        /// </summary>
        DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone);

        /// <summary>
        /// Milliseconds since 1970-01-01T00:00:00Z.
        /// </summary>
        long GetUnixTimeMilliseconds();
    }
}
