/*
 * Reads the system clock. The time-zone and Unix-millisecond results are derived from the UTC
 * getters, and each of them reads the clock once per call.
 */
using System;

namespace Shared.DateTimeProvider
{
    /// <summary>
    /// The system clock.
    /// </summary>
    public class StandardDateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// A shared instance; the class keeps no state.
        /// </summary>
        public static readonly StandardDateTimeProvider INSTANCE = new StandardDateTimeProvider();

        public DateTime GetDateTimeUtcNow() => DateTime.UtcNow;

        public DateTimeOffset GetDateTimeOffsetUtcNow() => DateTimeOffset.UtcNow;

        public DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone) => DateTimeProviderExtensions.AtTimezone(GetDateTimeUtcNow(), timeZone);

        public long GetUnixTimeMilliseconds() => GetDateTimeOffsetUtcNow().ToUnixTimeMilliseconds();
    }
}
