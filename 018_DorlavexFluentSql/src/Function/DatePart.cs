/*
 * Represents a date part keyword that date functions write unquoted into their argument lists. The
 * static properties supply the recognized names, and the element is a leaf with no children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public class DatePart : ISQLElement
    {
        private string _datePartName;

        internal DatePart(string name)
        {
            _datePartName = name;
        }

        /// <summary>
        /// The name is emitted verbatim, so its case is kept as given: ISO_WEEK stays uppercase
        /// while the other names are lowercase.
        /// </summary>
        public string SQL => _datePartName;

        /// <summary>
        /// Virtual, so a subclass could report children; this class itself is always a leaf.
        /// </summary>
        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();

        /// <summary>
        /// Each read of these properties constructs a new instance, so two reads of YEAR give
        /// distinct objects that compare unequal by reference.
        /// </summary>
        public static DatePart YEAR => new DatePart("year");

        public static DatePart QUARTER => new DatePart("quarter");

        public static DatePart MONTH => new DatePart("month");

        public static DatePart DAY_OF_YEAR => new DatePart("dayofyear");

        public static DatePart DAY => new DatePart("day");

        public static DatePart WEEK => new DatePart("week");

        public static DatePart WEEKDAY => new DatePart("weekday");

        public static DatePart HOUR => new DatePart("hour");

        public static DatePart MINUTE => new DatePart("minute");

        public static DatePart SECOND => new DatePart("second");

        public static DatePart MILLISECOND => new DatePart("millisecond");

        public static DatePart MICROSECOND => new DatePart("microsecond");

        public static DatePart NANOSECOND => new DatePart("nanosecond");

        public static DatePart TZ_OFFSET => new DatePart("tzoffset");

        public static DatePart ISO_WEEK => new DatePart("ISO_WEEK");
    }
}
