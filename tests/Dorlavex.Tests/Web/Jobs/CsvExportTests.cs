/*
 * Builds a TableResult from a DataTable and adjusts it by hand. It then exports it with
 * CsvExporter and compares the bytes with a UTF-8 byte order mark followed by the expected text.
 */
using System.Data;
using System.Linq;
using System.Text;
using Dorlavex.Models;
using Dorlavex.Models.QueryExporters;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// The CSV file the export and the subscription job attach for a query result.
    /// </summary>
    public class CsvExportTests
    {
        [Fact]
        public void Writes_visible_columns_then_rows_with_children_quoting_fields_and_preferring_formatted_values()
        {
            var table = new DataTable();
            table.Columns.Add("Customer", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Columns.Add("Hidden", typeof(string));
            table.Rows.Add("Smith, J", 10m, "x");
            table.Rows.Add("O\"Neil", 2.5m, "y");
            var result = TableResult.FromDataTable(table, new TableRequest(), "Customer");
            result.Columns[2].IsHidden = true;
            result.Rows[1].FormattedValues["Amount"] = "2.50";
            var child = new TableResult.Row();
            child.Values["Customer"] = "Branch";
            result.Rows[0].Rows.Add(child);

            var bytes = new CsvExporter(result, null).Result;

            var preamble = Encoding.UTF8.GetPreamble();
            Assert.Equal(preamble, bytes.Take(preamble.Length));
            // Hidden is left out, and Smith, J is quoted for its comma. The child row Branch
            // follows its parent with an empty Amount. The inner quote in O"Neil is doubled, and
            // 2.50 replaces 2.5. Every line ends in CRLF.
            Assert.Equal(
                "Customer,Amount\r\n\"Smith, J\",10\r\nBranch,\r\n\"O\"\"Neil\",2.50\r\n",
                Encoding.UTF8.GetString(bytes, preamble.Length, bytes.Length - preamble.Length));
        }
    }
}
