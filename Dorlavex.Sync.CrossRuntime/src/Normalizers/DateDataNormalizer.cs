/*
 * Parses a date cell and rewrites it in the part-file format, so every date column carries one
 * layout whatever its source wrote.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Dates, written as "yyyy-MM-dd HH:mm:ss". The formats of Utilities.GetDateFormatsForDataType
    /// are tried first, then the current culture's.
    /// </summary>
    public class DateDataNormalizer : IDataNormalizer
    {
        public string Normalize(string value, string dataType, Action onInvalidValue = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            var text = value.Trim();
            // Types that don't start with "D" get no exact formats and go straight to culture
            // parsing.
            var formats = Utilities.GetDateFormatsForDataType(dataType).ToArray();
            // The exact invariant formats are tried first, so ISO-style text is not read with the
            // current culture's field order; the culture parse runs only when none of them match.
            if ((formats.Length > 0 && DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out date))
            {
                return date.ToString(Utilities.PART_FILE_DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            onInvalidValue?.Invoke();
            return string.Empty;
        }
    }
}
