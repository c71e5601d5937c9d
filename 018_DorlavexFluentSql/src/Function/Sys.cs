/*
 * Gives one static entry point for building date and time function expressions. Each method only
 * constructs and returns the matching function object, passing its arguments through in the same
 * order, so no validation or SQL rendering happens here.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public static class Sys
    {
        /// <summary>
        /// Each call creates a fresh object, so two uses never share an instance; the other
        /// no-argument methods below do the same.
        /// </summary>
        public static CurrentTimestampFunction CurrentTimestamp()
        {
            return new CurrentTimestampFunction();
        }

        public static CurrentTimezoneFunction CurrentTimezone()
        {
            return new CurrentTimezoneFunction();
        }

        public static CurrentTimezoneIDFunction CurrentTimezoneID()
        {
            return new CurrentTimezoneIDFunction();
        }

        /// <summary>
        /// Year, month and day are forwarded unchanged and in that order, with no check on their
        /// values made here.
        /// </summary>
        public static DateFromPartsFunction DateFromParts(SQLExpression yearExpression, SQLExpression monthExpression, SQLExpression dayExpression)
        {
            return new DateFromPartsFunction(yearExpression, monthExpression, dayExpression);
        }

        /// <summary>
        /// The eight expressions are forwarded positionally, so swapping two arguments compiles but
        /// changes the generated call.
        /// </summary>
        public static DateTime2FromPartsFunction DateTime2FromParts
        (
            SQLExpression yearExpression, 
            SQLExpression monthExpression, 
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression, 
            SQLExpression precisionExpression
        )
        {
            return new DateTime2FromPartsFunction(yearExpression, monthExpression, dayExpression, hourExpression, minuteExpression, secondsExpression, fractionsExpression, precisionExpression);
        }

        /// <summary>
        /// Takes milliseconds as its last part instead of the fractions-and-precision pair used by
        /// DateTime2FromParts.
        /// </summary>
        public static DateTimeFromPartsFunction DateTimeFromParts
        (
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression millisecondsExpression
        )
        {
            return new DateTimeFromPartsFunction(yearExpression, monthExpression, dayExpression, hourExpression, minuteExpression, secondsExpression, millisecondsExpression);
        }

        /// <summary>
        /// Extends the DateTime2FromParts argument list with hour and minute offset expressions
        /// placed between fractions and precision.
        /// </summary>
        public static DateTimeOffsetFromPartsFunction DateTimeOffsetFromParts
        (
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression,
            SQLExpression hourOffsetExpression,
            SQLExpression minuteOffsetExpression,
            SQLExpression precisionExpression
        )
        {
            return new DateTimeOffsetFromPartsFunction(yearExpression, monthExpression, dayExpression, hourExpression, minuteExpression, secondsExpression, fractionsExpression, hourOffsetExpression, minuteOffsetExpression, precisionExpression);
        }

        /// <summary>
        /// Stops at minutes; no seconds or fraction parts are accepted.
        /// </summary>
        public static SmallDateTimeFromPartsFunction SmallDateTimeFromParts
        (
            SQLExpression yearExpression,
            SQLExpression monthExpression,
            SQLExpression dayExpression,
            SQLExpression hourExpression,
            SQLExpression minuteExpression
        )
        {
            return new SmallDateTimeFromPartsFunction(yearExpression, monthExpression, dayExpression, hourExpression, minuteExpression);
        }

        /// <summary>
        /// Time-only counterpart with no date parts, forwarding fractions and precision as
        /// DateTime2FromParts does.
        /// </summary>
        public static TimeFromPartsFunction TimeFromParts
        (
            SQLExpression hourExpression,
            SQLExpression minuteExpression,
            SQLExpression secondsExpression,
            SQLExpression fractionsExpression,
            SQLExpression precisionExpression
        )
        {
            return new TimeFromPartsFunction(hourExpression, minuteExpression, secondsExpression, fractionsExpression, precisionExpression);
        }

        public static GetDateFunction GetDate()
        { 
            return new GetDateFunction();
        }

        public static GetUTCDateFunction GetUTCDate()
        {
            return new GetUTCDateFunction();
        }

        /// <summary>
        /// The method name drops the Sys prefix of the returned type, and DateTimeOffset and
        /// UTCDateTime follow the same pattern.
        /// </summary>
        public static SysDateTimeFunction DateTime()
        {
            return new SysDateTimeFunction();
        }

        public static SysDateTimeOffsetFunction DateTimeOffset()
        {
            return new SysDateTimeOffsetFunction();
        }

        public static SysUTCDateTimeFunction UTCDateTime()
        {
            return new SysUTCDateTimeFunction();
        }
    }
}
