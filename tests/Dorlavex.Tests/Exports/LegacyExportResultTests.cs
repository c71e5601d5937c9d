/*
 * Builds a one-cell Spire.Xls workbook and wraps it in the non-public LegacyExportResult taken
 * from WorkbookExporter's assembly. It then checks that PDF output starts with the PDF signature.
 */
using System;
using System.Reflection;
using System.Text;
using Dorlavex.Exports;
using Dorlavex.Exports.Workbooks;
using Spire.Xls;
using Xunit;

namespace Dorlavex.Tests.Exports
{
    /// <summary>
    /// The query workbook export's result (WorkbookExporter.Run) saved in the file type asked for.
    /// </summary>
    public class LegacyExportResultTests
    {
        [Fact]
        public void A_pdf_export_gives_pdf_bytes()
        {
            var workbook = new Workbook();
            workbook.Worksheets[0][1, 1].Text = "Sales";
            // The type and its constructor are not public, so Activator is given NonPublic
            // binding. GetType with true throws at once if the type cannot be found.
            var result = (IExportResult)Activator.CreateInstance(typeof(Dorlavex.Models.QueryExporters.WorkbookExporter).Assembly.GetType("Dorlavex.Models.QueryExporters.LegacyExportResult", true),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { workbook, WorkbookExportFileType.PDF }, null);

            var bytes = result.GetOutput();

            Assert.Equal("%PDF", Encoding.ASCII.GetString(bytes, 0, 4));
        }
    }
}
