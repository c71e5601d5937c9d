using System;

namespace Shared.DateTimeProvider
{
    public static class DateTimeProviderExtensions
    {
        /// <summary>
        /// A UTC time as wall-clock time in the zone (UTC itself when no zone is given).
        /// </summary>
        public static DateTime AtTimezone(DateTime utcNow, TimeZoneInfo timeZone)
        {
            var utc = DateTime.SpecifyKind(utcNow, DateTimeKind.Utc);
            return timeZone == null ? utc : TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
        }
    }
}
