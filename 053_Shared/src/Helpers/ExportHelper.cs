using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Shared.Helpers
{
    public static class ExportHelper
    {
        /// <summary>
        /// Writes the table as UTF-8 CSV with a header row, replacing any file at the path. Fields
        /// holding a comma, quote or line break are quoted, with quotes doubled. Numbers use
        /// numberFormatString when given; all values use the invariant culture, and null or DBNull
        /// is an empty field.
        /// </summary>
        public static void DataTableToCsv(string path, DataTable dt, string numberFormatString = null)
        {
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(true)))
            {
                var columns = dt.Columns.Cast<DataColumn>().ToList();
                writer.WriteLine(string.Join(",", columns.Select(c => Escape(c.ColumnName))));

                foreach (DataRow row in dt.Rows)
                {
                    writer.WriteLine(string.Join(",", columns.Select(c => Escape(Format(row[c], numberFormatString)))));
                }
            }
        }

        private static string Format(object value, string numberFormatString)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return string.Empty;
                case decimal d when numberFormatString != null:
                    return d.ToString(numberFormatString, CultureInfo.InvariantCulture);
                case double d when numberFormatString != null:
                    return d.ToString(numberFormatString, CultureInfo.InvariantCulture);
                case float f when numberFormatString != null:
                    return f.ToString(numberFormatString, CultureInfo.InvariantCulture);
                case DateTime dateTime:
                    return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static string Escape(string field)
        {
            if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return field;
            }

            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
