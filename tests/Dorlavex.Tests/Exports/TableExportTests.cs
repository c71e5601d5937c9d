/*
 * Export builds a two-row DataTable, turns it into a TableResult, and sets a number format on
 * Sales plus any header rows. It runs WorkbookExporter with query details off and returns the
 * saved bytes. The XLSX tests read cells back with ClosedXML. The PDF test only counts pages with
 * PdfSharp.
 */
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Dorlavex.Tests.Exports
{
    /// <summary>
    /// A small table result exported by 017's WorkbookExporter, to XLSX (read back with ClosedXML) and to PDF.
    /// </summary>
    public class TableExportTests
    {
        private static byte[] Export(WorkbookExportFileType fileType, bool includeAccountCodes = true, params string[] headerRowNames)
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Sales", typeof(decimal));
            table.Rows.Add("North", 1234.5m);
            table.Rows.Add("South", 80m);
            // Without account codes the first column is taken for the code column and left out.
            if (!includeAccountCodes)
                table.Columns.Add("Code", typeof(string)).SetOrdinal(0);
            var result = TableResult.FromDataTable(table, new TableRequest(), "Name");
            // Result columns are indexed by the DataTable ordinal looked up after the optional
            // Code insert. With Code at ordinal 0, Sales is index 2 rather than 1.
            result.Columns[table.Columns["Sales"].Ordinal].Format = "#,##0.00";
            foreach (var name in headerRowNames)
            {
                var headerRow = new TableResult.Row();
                // A header row is keyed by the same "Name" column as the data rows, so its label
                // lands in the first output column.
                headerRow.Values.Add("Name", name);
                result.HeaderRows.Add(headerRow);
            }

            var exporter = new WorkbookExporter(new WorkbookExportRequest
            {
                Query = new QueryXmlBuilder().WithMode("Period").WithKind("Grid").WithDimension("Customer").QueryXml,
                Result = result,
                FileType = fileType,
                UserDisplayName = "Ann Smith",
                DatePrinted = new System.DateTime(2024, 3, 1)
            }, new StatementExportOptions { IncludeQueryDetails = false, IncludeAccountCodes = includeAccountCodes });

            return exporter.Run().GetOutput();
        }

        [Fact]
        public void Xlsx_holds_the_headings_values_and_number_formats()
        {
            using (var book = new XLWorkbook(new MemoryStream(Export(WorkbookExportFileType.XLSX))))
            {
                var sheet = book.Worksheet(1);
                // Headings sit in row 1 and data starts in row 3, with row 2 between them.
                Assert.Equal(new[] { "Name", "Sales" }, new[] { sheet.Cell(1, 1).GetString(), sheet.Cell(1, 2).GetString() });
                Assert.Equal("North", sheet.Cell(3, 1).GetString());
                Assert.Equal(1234.5, sheet.Cell(3, 2).GetDouble());
                // The format set on the result column must reach the cell as an Excel number
                // format.
                Assert.Equal("#,##0.00", sheet.Cell(3, 2).Style.NumberFormat.Format);
                Assert.Equal(80, sheet.Cell(4, 2).GetDouble());
            }
        }

        [Fact]
        public void Header_rows_come_one_a_row_above_the_data_and_rows_keep_their_names_without_account_codes()
        {
            using (var book = new XLWorkbook(new MemoryStream(Export(WorkbookExportFileType.XLSX, false, "Total", "Average"))))
            {
                var sheet = book.Worksheet(1);
                // Range(3, 4) reads rows 3 to 6: the two header rows in the order given, then the
                // data rows, still named although the Code column was dropped.
                Assert.Equal(new[] { "Total", "Average", "North", "South" }, Enumerable.Range(3, 4).Select(r => sheet.Cell(r, 1).GetString()));
            }
        }

        [Fact]
        public void Pdf_has_a_page_of_the_table()
        {
            var bytes = Export(WorkbookExportFileType.PDF);
            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
            {
                // Two data rows must fit on exactly one page.
                Assert.Equal(1, pdf.PageCount);
            }
        }
    }
}
