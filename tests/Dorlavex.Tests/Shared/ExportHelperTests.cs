/*
 * Checks that ExportHelper.DataTableToCsv writes a header line of column names, then one line per
 * row, to the given path.
 */
using System;
using System.Data;
using System.IO;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ExportHelperTests
    {
        [Fact]
        public void Csv_quotes_fields_that_need_it_and_formats_numbers()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("Smith, \"Jo\"", 1234.5m);
            table.Rows.Add(DBNull.Value, DBNull.Value);

            var path = Path.GetTempFileName();
            try
            {
                ExportHelper.DataTableToCsv(path, table, "#,0.00");
                // A field containing a comma or a quote is wrapped in quotes, with inner quotes
                // doubled. The number, formatted with #,0.00 as 1,234.50, now contains a comma and
                // so is quoted. Null cells leave empty fields.
                Assert.Equal(new[] { "Name,Amount", "\"Smith, \"\"Jo\"\"\",\"1,234.50\"", "," }, File.ReadAllLines(path));
            }
            finally
            {
                // The temporary file is removed even when the assertion fails.
                File.Delete(path);
            }
        }
    }
}
