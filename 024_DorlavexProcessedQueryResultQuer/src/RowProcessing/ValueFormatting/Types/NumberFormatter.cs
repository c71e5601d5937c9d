/*
 * Converts a cell value to double and formats it with a .NET numeric format string. Format uses
 * the current culture and trims the result, while FormatCultureInvariant uses the invariant
 * culture and does not trim.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types
{
    using System;
    using System.Globalization;

    public static class NumberFormatter
    {
        public static string Format(object valueToFormat, string format)
        {
            return GetNumberValue(valueToFormat).ToString(format).Trim();
        }

        public static string FormatCultureInvariant(object valueToFormat, string format)
        {
            return GetNumberValue(valueToFormat).ToString(format, CultureInfo.InvariantCulture);
        }

        static double GetNumberValue(object valueToFormat)
        {
            // DBNull is formatted as 0; for example, format "0.00" gives "0.00".
            if (valueToFormat == DBNull.Value)
            {
                return 0;
            }

            // String input is parsed with the invariant culture, whatever culture is used for
            // output.
            return Convert.ToDouble(valueToFormat, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
