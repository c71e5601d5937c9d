using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// Value conversions the sync client and the server both apply to data type codes.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// How dates are written into part files, and the first format they are read with.
        /// </summary>
        public const string PART_FILE_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        private static readonly string[] DateFormats =
        {
            PART_FILE_DATE_FORMAT,
            "yyyy-MM-dd HH:mm:ss.FFFFFFF",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "yyyy-MM-dd HH:mm",
            "yyyy-MM-dd",
            "yyyyMMdd",
        };

        /// <summary>
        /// The exact formats a value of a date type ("D" followed by its variant letters) is read
        /// with; none for any other type.
        /// </summary>
        public static IReadOnlyList<string> GetDateFormatsForDataType(string dataType) =>
            dataType != null && dataType.StartsWith("D", StringComparison.Ordinal)
                ? DateFormats
                : Array.Empty<string>();

        /// <summary>
        /// Reads a floating point number (invariant culture first, then the current culture) and
        /// writes it rounded to the given number of decimals, away from zero at the midpoint, in
        /// the invariant culture: ("1.005", 2) gives "1.01", ("1e3", 2) gives "1000.00". Returns
        /// null when the text is not a number.
        /// </summary>
        public static string ConvertFloatToDecimal(string value, int decimals)
        {
            if (!TryParseNumber(value, out var number))
            {
                return null;
            }

            return Math.Round(number, decimals, MidpointRounding.AwayFromZero)
                .ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        internal static bool TryParseNumber(string value, out decimal number)
        {
            number = 0;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var text = value.Trim();
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out number))
            {
                return true;
            }

            // Values outside the decimal range (or written as doubles such as "1.5E+30") go
            // through double.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)
                && d >= (double)decimal.MinValue && d <= (double)decimal.MaxValue)
            {
                number = (decimal)d;
                return true;
            }

            return false;
        }
    }
}
