/*
 * Represents a UTC offset as a quoted text expression such as '+05:30'. Every constructor is
 * routed through a TimeSpan so that hours and minutes share one sign, the range is validated, and
 * the SQL is rendered as a sign plus two-digit absolute hours and minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public class TimeZoneOffset : Expression.SQLExpression
    {
        private readonly int _hours;
        private readonly int _minutes;
        private const int MAX_OFFSET_HOURS = 14;

        /// <summary>
        /// Minutes beyond 59 roll into hours through TimeSpan, so 330 gives 5 hours 30 minutes.
        /// </summary>
        public TimeZoneOffset(int minutes):this(new TimeSpan(0, minutes, 0))
        {
        }

        /// <summary>
        /// The sign of a nonzero hour is applied to the minutes, so (-5, 30) becomes -5:30 rather
        /// than the -4:30 that TimeSpan(-5, 30, 0) would give.
        /// </summary>
        public TimeZoneOffset(int hours, int minutes) 
            : this(new TimeSpan(hours, hours == 0 ? minutes : Math.Sign(hours) * Math.Abs(minutes), 0))
        {
        }

        public TimeZoneOffset(TimeSpan timeSpan)
        {
            var hours = timeSpan.Hours;
            var minutes = timeSpan.Minutes;

            // Exactly 14 hours passes only with zero minutes, so +14:00 is accepted and +14:30
            // throws.
            if(hours < -1 * MAX_OFFSET_HOURS || hours > MAX_OFFSET_HOURS || hours == MAX_OFFSET_HOURS && minutes != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(hours), $"Time zone offset hours must be within the range -{MAX_OFFSET_HOURS} to +{MAX_OFFSET_HOURS}.");
            }

            if(minutes < -59 || minutes > 59)
            {
                throw new ArgumentOutOfRangeException(nameof(minutes), $"Time zone offset minutes must be within the range 0 to 59.");
            }

            _hours = hours;
            _minutes = minutes;
        }

        private string OffsetSign
        {
            get
            {
                // A zero offset renders with '+'. Because TimeSpan gives hours and minutes the
                // same sign, hours decide the sign unless they are zero; for example, 0 hours and
                // -30 minutes renders '-00:30'.
                if (_hours > 0 || (_hours == 0 && _minutes >= 0))
                {
                    return "+";
                }

                return "-";
            }
        }

        public override string SQL
        {
            get
            {
                return $"'{OffsetSign}{Math.Abs(_hours):D2}:{Math.Abs(_minutes):D2}'";
            }
        }

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                return Enumerable.Empty<ISQLElement>();
            }
        }
    }
}
