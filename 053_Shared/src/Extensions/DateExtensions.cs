using System;
using System.Globalization;
using CSharpFunctionalExtensions;

namespace Shared.Extensions
{
    public static class DateExtensions
    {
        /// <summary>
        /// The instant as an offset of zero. A value of unspecified kind (as read from the database) is
        /// taken to be UTC already; a local one is converted.
        /// </summary>
        public static DateTimeOffset ToDateTimeOffsetUtc(this DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
            return new DateTimeOffset(utc, TimeSpan.Zero);
        }

        public const string DorlavexDateFormat = "yyyy-MM-dd";
        public const string DorlavexDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 (as a browser's Date.getTime() reads a time); an unspecified
        /// kind is taken as UTC.
        /// </summary>
        public static long GetTime(this DateTime value) =>
            (long)((value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value) - UnixEpoch).TotalMilliseconds;

        /// <summary>
        /// Hours (which may pass 24), minutes and seconds: 1 day 2:03:04 is "26:03:04".
        /// </summary>
        public static string ToHHMMSS(this TimeSpan timeSpan)
        {
            var sign = timeSpan < TimeSpan.Zero ? "-" : string.Empty;
            var duration = timeSpan.Duration();
            return $"{sign}{(long)duration.TotalHours:00}:{duration.Minutes:00}:{duration.Seconds:00}";
        }

        /// <summary>
        /// The seconds in the given numeric format, or null when there is no time.
        /// </summary>
        public static string FormatSecondsOrDefault(this Maybe<TimeSpan> timeSpan, string format)
        {
            return timeSpan.HasValue ? timeSpan.Value.TotalSeconds.ToString(format, CultureInfo.InvariantCulture) : null;
        }

        public static string ToIso8601DateTimeString(this DateTime dateTime) => dateTime.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// With the offset ("Z" for a UTC time).
        /// </summary>
        public static string ToIso8601DateTimeStringWithTimezone(this DateTime dateTime) => dateTime.ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture);

        public static string ToUserReadableIso8601DateTimeString(this DateTime dateTime) => dateTime.ToString(DorlavexDateTimeFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// The date as the application shows it; a UTC time is first converted to the time zone when one is given.
        /// </summary>
        public static string ToDorlavexDateString(this DateTime dateTime, TimeZoneInfo timeZone = null, string format = null)
        {
            return InZone(dateTime, timeZone).ToString(format ?? DorlavexDateFormat, CultureInfo.InvariantCulture);
        }

        public static string ToDorlavexDateTimeString(this DateTime dateTime, TimeZoneInfo timeZone = null, string format = null)
        {
            return InZone(dateTime, timeZone).ToString(format ?? DorlavexDateTimeFormat, CultureInfo.InvariantCulture);
        }

        private static DateTime InZone(DateTime dateTime, TimeZoneInfo timeZone)
        {
            return timeZone == null ? dateTime : TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc), timeZone);
        }

        /// <summary>
        /// The last moment of the day that SQL Server's datetime can hold (23:59:59.997).
        /// </summary>
        public static DateTime EndOfDayForSqlServer(this DateTime dateTime) => dateTime.Date.AddDays(1).AddMilliseconds(-3);

        public static DateTime StartOfDay(this DateTime dateTime) => dateTime.Date;

        public static DateTimeOffset StartOfDay(this DateTimeOffset dateTime) => new DateTimeOffset(dateTime.Date, dateTime.Offset);

        public static DateTime StartOfMonth(this DateTime dateTime) => new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, dateTime.Kind);

        /// <summary>
        /// Whole calendar months from <paramref name="from"/> to the date (negative when it is earlier).
        /// </summary>
        public static int NumberOfMonthsBetweenTwoDates(this DateTime dateTime, DateTime from) => (dateTime.Year - from.Year) * 12 + dateTime.Month - from.Month;
    }
}
