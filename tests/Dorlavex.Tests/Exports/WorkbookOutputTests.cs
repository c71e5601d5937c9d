/*
 * Populate creates a Syncfusion application and an empty workbook. It fills the first sheet with
 * PopulateQueryInformationSheet and autofits it with DefaultWorksheetFitter, then returns both
 * objects so a test can add a header or footer and save through WorkbookExportResult. XLSX output
 * is read back with ClosedXML and PDF output with PdfSharp. The footer test reads the page setup
 * straight from the Syncfusion sheet without saving.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Dorlavex.Exports.Information;
using Dorlavex.Exports.SyncFusion;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Exports.Workbooks.InformationPopulation;
using Dorlavex.Exports.Workbooks.PDF.Footer;
using Dorlavex.Exports.Workbooks.PDF.Header;
using Dorlavex.Exports.Workbooks.WorksheetFitting;
using PdfSharp.Pdf.IO;
using Syncfusion.XlsIO;
using Xunit;

namespace Dorlavex.Tests.Exports
{
    /// <summary>
    /// A query information sheet written through the exports' own handlers and saved by its export result,
    /// as XLSX (read back with ClosedXML) and as PDF.
    /// </summary>
    public class WorkbookOutputTests
    {
        /// <summary>
        /// The application is returned alongside the workbook because WorkbookExportResult takes
        /// both, and the footer test disposes the application.
        /// </summary>
        private static (ExcelApplication application, IWorkbook workbook) Populate(params QueryInformationPoint[] points)
        {
            var application = ExcelApplicationFactory.Create();
            var workbook = application.CreateEmptyWorkbook();
            var sheet = workbook.Worksheets[0];
            new PopulateQueryInformationSheet().Handle(new PopulateQueryInformationSheetCommand { Worksheet = sheet, QueryInformation = points });
            new DefaultWorksheetFitter().Handle(new DefaultWorksheetFitterCommand { Worksheet = sheet, ShouldAutofitRows = true });
            return (application, workbook);
        }

        [Fact]
        public void Xlsx_keeps_titles_values_number_formats_and_header()
        {
            // The first point has one numeric-string value with a format; the second has two
            // values and no format.
            var (application, workbook) = Populate(
                new QueryInformationPoint { Title = "Total", Values = new[] { "1234.5" }, NumberFormat = "#,##0.00" },
                new QueryInformationPoint { Title = "Databases", Values = new[] { "Sales", "Stock" } });
            new AddHeader().Handle(new AddHeaderCommand { Workbook = workbook, Title = "Profit & Loss", SubTitle = "2024", TopRight = "Draft" });

            var bytes = new WorkbookExportResult(application, workbook, WorkbookExportFileType.XLSX).GetOutput();

            using (var read = new XLWorkbook(new MemoryStream(bytes)))
            {
                var sheet = read.Worksheet(1);
                Assert.Equal("Total", sheet.Cell(1, 1).GetString());
                Assert.True(sheet.Cell(1, 1).Style.Font.Bold);
                // The value "1234.5" must be stored as a number, not as text, for GetDouble and
                // the format to apply.
                Assert.Equal(1234.5, sheet.Cell(1, 2).GetDouble());
                Assert.Equal("#,##0.00", sheet.Cell(1, 2).Style.NumberFormat.Format);
                // A point with two values spans rows 2 and 3. Its title appears only on the first
                // of them and the cell below is blank.
                Assert.Equal(new[] { "Databases", "" }, new[] { sheet.Cell(2, 1).GetString(), sheet.Cell(3, 1).GetString() });
                Assert.Equal(new[] { "Sales", "Stock" }, new[] { sheet.Cell(2, 2).GetString(), sheet.Cell(3, 2).GetString() });
                // In Excel header and footer text "&" starts a control code, so a literal
                // ampersand is written doubled.
                Assert.Contains("Profit && Loss", sheet.PageSetup.Header.Left.GetText(XLHFOccurrence.OddPages));
            }
        }

        [Theory]
        [InlineData(2, 1)]
        [InlineData(150, 2)]
        public void Pdf_lays_the_rows_out_over_pages(int rowCount, int minimumPages)
        {
            // One point with rowCount values fills rowCount rows.
            var (application, workbook) = Populate(new QueryInformationPoint
            {
                Title = "Values",
                Values = Enumerable.Range(1, rowCount).Select(i => "Value " + i).ToList()
            });
            new AddFooter().Handle(new AddFooterCommand { Workbook = workbook, UserDisplayName = "Ann Smith", DatePrinted = new DateTime(2024, 3, 1) });

            var bytes = new WorkbookExportResult(application, workbook, WorkbookExportFileType.PDF).GetOutput();

            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
            {
                // Two rows must fit on one page. With 150 rows the range is 2 to 150 pages, so the
                // test asks only that the rows spill over and stay at most one per page.
                Assert.InRange(pdf.PageCount, minimumPages, rowCount == 2 ? 1 : rowCount);
            }
        }

        [Fact]
        public void The_footer_names_the_user_who_printed()
        {
            var (application, workbook) = Populate(new QueryInformationPoint { Title = "Total", Values = new[] { "1" } });
            new AddFooter().Handle(new AddFooterCommand { Workbook = workbook, UserDisplayName = "Ann & Bob", DatePrinted = new DateTime(2024, 3, 1) });

            var footer = workbook.Worksheets[0].PageSetup;
            // The centre footer ends with the display name, its "&" doubled like the header's.
            Assert.EndsWith("Ann && Bob", footer.CenterFooter);
            Assert.Contains("2024", footer.LeftFooter);
            application.Dispose();
        }
    }
}
