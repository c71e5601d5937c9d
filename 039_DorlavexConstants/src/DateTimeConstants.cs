/*
 * Date-time format strings, plus year values read once from the UTC clock.
 */
using System;

namespace Dorlavex.Constants
{
    public static class DateTimeConstants
    {
        public const string USER_FACING_DATE_TIME_FORMAT = "dd MMMM yyyy \\@ hh:mm tt";
        /// <summary>
        /// Uppercase Z is not a .NET format specifier and is written literally, so the value being
        /// formatted must already be UTC.
        /// </summary>
        public const string ISO_8601_DATE_TIME_FORMAT = "yyyy-MM-dd'T'HH:mm:ssZ";

        public static class Year
        {
            /// <summary>
            /// Set once when the type initializes; the later year fields derive from it and must
            /// stay declared below it.
            /// </summary>
            public static readonly int INT_CURRENT_YEAR = DateTime.UtcNow.Year;
            public static readonly int INT_2023 = 2023;
            public static readonly int INT_PREVIOUS_YEAR = INT_CURRENT_YEAR - 1;
            public static readonly int INT_NEXT_YEAR = INT_CURRENT_YEAR + 1;
            public static readonly int INT_QUARTERS_FIRST_YEAR = 2007;

            public static readonly string STRING_CURRENT_YEAR = INT_CURRENT_YEAR.ToString();
            public static readonly string STRING_NEXT_YEAR = INT_NEXT_YEAR.ToString();
            public static readonly string STRING_PREVIOUS_YEAR = INT_PREVIOUS_YEAR.ToString();
        }
    }
}
