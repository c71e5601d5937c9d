/*
 * Turns a raw cell value into a culture-independent string according to the column's data type.
 * Through valueIsTruncated it reports whether a Paragraph value was longer than the display limit.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    using System;
    using System.Globalization;
    using System.Linq;
    using static Dorlavex.Models.TableResult;
    using Shared;
    using Shared.Extensions;

    public static class CultureInvariantRawValueFormatter
    {
        public static string Format(Column column, object value, out bool valueIsTruncated)
        {
            valueIsTruncated = false;
            // DBNull is returned as its own string, and the truncation flag stays false.
            if (value == DBNull.Value)
            {
                return value.ToString();
            }

            switch (column.DataType)
            {
                case "Number":
                    var stringInput = value.ToString();
                    // Parsing uses the current culture, while output uses the invariant culture.
                    if (double.TryParse(stringInput, out var result))
                    {
                        // "0.######" keeps at most six decimals and drops trailing zeros; for
                        // example, 2.50 gives "2.5" and 1234.5000001 gives "1234.5".
                        return result.ToString("0.######", CultureInfo.InvariantCulture);
                    }

                    // A Number value that does not parse falls through to its plain ToString.
                    break;
                case "Date":
                    return ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "DateTime":
                    return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case "Paragraph":
                    // The flag compares the full character count with
                    // Constants.MaxParagraphDisplayLength, and the returned text comes from
                    // TruncateParagraphProperty.
                    valueIsTruncated |= value.ToString().Count() > Constants.MaxParagraphDisplayLength;
                    return Database.Metadata.Property.TruncateParagraphProperty(value.ToString());
            }

            return value.ToString();
        }
    }
}
