/*
 * Wraps a TimeZoneInfo found from an IANA id and converts UTC times to that zone's local time.
 * TryFrom looks the id up among the known IANA names without regard to case, and From throws
 * ArgumentException wherever TryFrom would return false.
 */
using System;
using System.Linq;
using TimeZoneConverter;

namespace Dorlavex.ETL.Time
{
    /// <summary>
    /// A time zone named by its IANA id (e.g. "Europe/London"), as snapshot settings store it.
    /// Windows ids such as "GMT Standard Time" are rejected.
    /// </summary>
    public sealed class IanaTimeZoneInfo
    {
        private readonly TimeZoneInfo _timeZoneInfo;

        private IanaTimeZoneInfo(string id, TimeZoneInfo timeZoneInfo)
        {
            Id = id;
            _timeZoneInfo = timeZoneInfo;
        }

        public string Id { get; }

        public static IanaTimeZoneInfo From(string ianaId)
        {
            if (!TryFrom(ianaId, out var result))
            {
                throw new ArgumentException($"'{ianaId}' is not a known IANA time zone.", nameof(ianaId));
            }
            return result;
        }

        public static bool TryFrom(string ianaId, out IanaTimeZoneInfo result)
        {
            result = null;
            // The match keeps the known name's own casing, so "europe/london" is stored with an Id
            // of "Europe/London"; a null id gives false without searching.
            var knownId = ianaId == null
                ? null
                : TZConvert.KnownIanaTimeZoneNames.FirstOrDefault(name => string.Equals(name, ianaId, StringComparison.OrdinalIgnoreCase));
            if (knownId == null || !TZConvert.TryGetTimeZoneInfo(knownId, out var timeZoneInfo))
            {
                return false;
            }
            result = new IanaTimeZoneInfo(knownId, timeZoneInfo);
            return true;
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTimeFromUtc throws ArgumentException for a DateTime whose Kind is
        /// Local.
        /// </summary>
        public DateTime ConvertTimeFromUtc(DateTime utcDateTime) => TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, _timeZoneInfo);

        public override string ToString() => Id;
    }
}
