/*
 * Tests reading an Excel sheet into upload parts with SheetDataItem and
 * SheetDataItemPartGenerator. Each test writes a workbook with ClosedXML and saves it to a
 * temporary folder. Column names come from row 1 and types from the first data row's cells. Number
 * columns are typed by the SpreadsheetNumberColumnHandling setting, and an empty sheet yields no
 * columns and no parts.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.EventBus;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    public class SheetPartGenerationTests
    {
        [Fact]
        public void Excel_sheet_is_read_into_a_part_with_columns_typed_from_the_first_data_row()
        {
            using (var folder = new TempFolder())
            using (var logProvider = new InvalidValuesLogFileStreamWriterProvider(null))
            {
                var path = folder.File("budget.xlsx");
                using (var workbook = new XLWorkbook())
                {
                    var sheet = workbook.AddWorksheet("Budget");
                    sheet.Cell(1, 1).Value = "Account";
                    sheet.Cell(1, 2).Value = "Amount";
                    sheet.Cell(1, 3).Value = "Posted";
                    sheet.Cell(2, 1).Value = "Rent";
                    sheet.Cell(2, 2).Value = 1250.5;
                    sheet.Cell(2, 3).Value = new DateTime(2024, 3, 1);
                    sheet.Cell(3, 1).Value = "Power";
                    sheet.Cell(3, 2).Value = 310.25;
                    sheet.Cell(3, 3).Value = new DateTime(2024, 3, 2);
                    workbook.SaveAs(path);
                }
                // Index 0 picks the workbook's only sheet.
                var item = new SheetDataItem(path, 0, true, "budget.xlsx");

                var parts = Parts.Generate(new SheetDataItemPartGenerator(item, new WarningsLogger(), new NoOpParametersProvider(),
                    folder.File("invalid.txt"), SpreadsheetNumberColumnHandling.Decimal, logProvider, new EventBus()));

                // A text cell gives U, a number under Decimal gives N6 and a date cell gives
                // D2CSZ, not the D2SCZ that CSV and database sources get.
                Assert.Equal(new[] { "Account:U", "Amount:N6", "Posted:D2CSZ" }, item.Columns.Select(c => c.Name + ":" + c.Type));
                var part = Assert.Single(parts);
                var lines = Parts.Lines(part);
                // The lines are the header and the two data rows.
                Assert.Equal(3, lines.Length);
                Assert.Contains("Rent", lines[1]);
                Assert.Contains("1250.5", lines[1]);
                Assert.Contains("Power", lines[2]);
                // Only that an MD5 was set is checked, not its value.
                Assert.False(string.IsNullOrEmpty(part.ItemPart.Md5));
            }
        }

        [Fact]
        public void An_empty_sheet_gives_no_columns_and_no_parts()
        {
            using (var folder = new TempFolder())
            using (var logProvider = new InvalidValuesLogFileStreamWriterProvider(null))
            {
                var path = folder.File("empty.xlsx");
                using (var workbook = new XLWorkbook())
                {
                    workbook.AddWorksheet("Empty");
                    workbook.SaveAs(path);
                }
                var item = new SheetDataItem(path, 0, true, "empty.xlsx");

                var parts = Parts.Generate(new SheetDataItemPartGenerator(item, new WarningsLogger(), new NoOpParametersProvider(),
                    folder.File("invalid.txt"), SpreadsheetNumberColumnHandling.Decimal, logProvider, new EventBus()));

                // With no header row there are no columns, and no part is made rather than an
                // empty one.
                Assert.Empty(item.Columns);
                Assert.Empty(parts);
            }
        }

        [Theory]
        [InlineData(SpreadsheetNumberColumnHandling.Decimal, "N6")]
        [InlineData(SpreadsheetNumberColumnHandling.Float, "F")]
        [InlineData(SpreadsheetNumberColumnHandling.Text, "U")]
        public void Number_column_type_follows_the_spreadsheet_number_handling(SpreadsheetNumberColumnHandling handling, string expectedType)
        {
            using (var folder = new TempFolder())
            {
                var path = folder.File("n.xlsx");
                using (var workbook = new XLWorkbook())
                {
                    var sheet = workbook.AddWorksheet("N");
                    sheet.Cell(1, 1).Value = "Value";
                    // One number under a header is enough for the handling to type the column.
                    sheet.Cell(2, 1).Value = 0.5;
                    workbook.SaveAs(path);
                }

                // GetAutomaticColumns is read directly, without generating parts.
                var columns = new SheetDataItem(path, 0, true, "n.xlsx").GetAutomaticColumns(new WarningsLogger(), new NoOpParametersProvider(), handling);

                Assert.Equal(expectedType, Assert.Single(columns).Type);
            }
        }
    }
}
