using System;

namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// An output date column pivoted to have a single RowID and RowValue as a date, selecting a single budget
  /// value for each row.
  /// </summary>
  public class DateColumnToRowPivot
  {
    /// <summary>
    /// Formats are tried in order and the first that parses wins. A name matching several formats
    /// records the earliest one in Format.
    /// </summary>
    private static readonly string[] SUPPORTED_FORMATS = new[]
    {
      "MMM-yyyy",
      "MMMM-yyyy",
      "MMM yyyy",
      "MMMM yyyy",
      "MMM-yy",
      "MMMM-yy",
      "MMM yy",
      "MMMM yy",
      "yyyy-MM-dd",
      // Add support as of Fluent 1.5.0.3 to pivot on the below format as they started showing
      // up more frequently in budget data.
      "yyyy-MM-dd HH:mm:ss",
    };

    public string ColumnName { get; set; }

    public DateTime RowValue { get; set; }

    public string Format { get; set; }

    /// <summary>
    /// Returns null when the name parses under none of the formats, i.e. the column is not a date
    /// column, so callers must check. Invariant culture means month names must be English, e.g.
    /// "Jan-2020" gives 1 January 2020 with format "MMM-yyyy".
    /// </summary>
    public static DateColumnToRowPivot Create(string columnName)
    {
      foreach (var format in SUPPORTED_FORMATS)
      {
        if (DateTime.TryParseExact(columnName, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out var date))
        {
          return new DateColumnToRowPivot
          {
            ColumnName = columnName,
            RowValue = date,
            Format = format,
          };
        }
      }

      return null;
    }
  }
}
