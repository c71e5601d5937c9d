// Stand-in for Syncfusion.ExcelToPdfConverter.ExcelToPdfConverter: lays each worksheet's used range out as a grid of
// cell texts on PDFsharp pages (paper size and orientation from the sheet's page setup, print-title rows repeated on
// each page, page header and footer texts), and returns it as the stand-in Syncfusion.Pdf.PdfDocument.
// Columns wider than the printable width are scaled down to fit it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Pdf;
using Syncfusion.XlsIO;

namespace Syncfusion.ExcelToPdfConverter
{
    public class ExcelToPdfConverter
    {
        private const double PointsPerCharacter = 5.25; // one Excel width unit is about 7 pixels at 96 dpi
        private const double PointsPerInch = 72;
        private static readonly object FontLock = new object();

        private readonly IWorkbook _workbook;

        public ExcelToPdfConverter(IWorkbook workbook)
        {
            _workbook = workbook;
        }

        public PdfDocument Convert()
        {
            EnsureFonts();
            var document = new PdfSharp.Pdf.PdfDocument();
            var pages = new List<(PdfSharp.Pdf.PdfPage page, IPageSetup setup, int sheetPage)>();

            foreach (IWorksheet sheet in _workbook.Worksheets)
            {
                DrawSheet(document, sheet, pages);
            }

            if (document.PageCount == 0)
            {
                document.AddPage();
            }

            // Headers and footers go on last, once the page count (&N) is known.
            var pageNumber = 0;
            foreach (var (page, setup, _) in pages)
            {
                pageNumber++;
                DrawHeaderFooter(page, setup, pageNumber, document.PageCount);
            }

            return new PdfDocument(document);
        }

        private static void DrawSheet(PdfSharp.Pdf.PdfDocument document, IWorksheet sheet, List<(PdfSharp.Pdf.PdfPage, IPageSetup, int)> pages)
        {
            var used = sheet.UsedRange;
            var lastRow = used.LastRow;
            var lastColumn = used.LastColumn;
            if (lastRow == 0 || lastColumn == 0)
            {
                return;
            }

            var setup = sheet.PageSetup;
            var (pageWidth, pageHeight) = PaperSize(setup.PaperSize, setup.Orientation);
            var left = setup.LeftMargin * PointsPerInch;
            var top = setup.TopMargin * PointsPerInch;
            var printableWidth = pageWidth - left - setup.RightMargin * PointsPerInch;
            var printableBottom = pageHeight - setup.BottomMargin * PointsPerInch;

            var widths = Enumerable.Range(1, lastColumn).Select(c => sheet[1, c].ColumnWidth * PointsPerCharacter).ToArray();
            var scale = Math.Min(1, printableWidth / Math.Max(1, widths.Sum()));
            widths = widths.Select(w => w * scale).ToArray();

            var titleRows = TitleRows(setup.PrintTitleRows).Where(r => r <= lastRow).ToList();

            PdfSharp.Pdf.PdfPage page = null;
            XGraphics graphics = null;
            double y = 0;
            var sheetPage = 0;

            void NewPage()
            {
                graphics?.Dispose();
                page = document.AddPage();
                page.Width = XUnit.FromPoint(pageWidth);
                page.Height = XUnit.FromPoint(pageHeight);
                graphics = XGraphics.FromPdfPage(page);
                pages.Add((page, setup, ++sheetPage));
                y = top;
                if (sheetPage > 1)
                {
                    foreach (var titleRow in titleRows)
                    {
                        y += DrawRow(graphics, sheet, titleRow, lastColumn, widths, left, y, scale);
                    }
                }
            }

            NewPage();
            for (var row = 1; row <= lastRow; row++)
            {
                var height = RowHeight(sheet, row, scale);
                if (y + height > printableBottom && y > top)
                {
                    NewPage();
                }
                y += DrawRow(graphics, sheet, row, lastColumn, widths, left, y, scale);
            }
            graphics?.Dispose();
        }

        private static double RowHeight(IWorksheet sheet, int row, double scale)
        {
            return Math.Max(1, sheet[row, 1].RowHeight * scale);
        }

        private static double DrawRow(XGraphics graphics, IWorksheet sheet, int row, int lastColumn, double[] widths, double left, double y, double scale)
        {
            var height = RowHeight(sheet, row, scale);
            var x = left;
            for (var column = 1; column <= lastColumn; column++)
            {
                var width = widths[column - 1];
                var cell = sheet[row, column];
                var text = cell.DisplayText;
                if (!string.IsNullOrEmpty(text))
                {
                    var style = cell.CellStyle;
                    var size = Math.Max(4, (style.Font.Size > 0 ? style.Font.Size : 10) * scale);
                    var font = new XFont(string.IsNullOrEmpty(style.Font.FontName) ? "Arial" : style.Font.FontName, size,
                        style.Font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                    var alignRight = style.HorizontalAlignment == ExcelHAlign.HAlignRight
                        || (style.HorizontalAlignment == ExcelHAlign.HAlignGeneral && cell.Value2 is double);
                    var format = alignRight ? XStringFormats.CenterRight : style.HorizontalAlignment == ExcelHAlign.HAlignCenter
                        ? XStringFormats.Center : XStringFormats.CenterLeft;
                    var box = new XRect(x + 2, y, Math.Max(1, width - 4), height);
                    graphics.Save();
                    graphics.IntersectClip(new XRect(x, y, width, height));
                    graphics.DrawString(text.Replace("\r", "").Split('\n')[0], font, XBrushes.Black, box, format);
                    graphics.Restore();
                }
                x += width;
            }
            return height;
        }

        private static void DrawHeaderFooter(PdfSharp.Pdf.PdfPage page, IPageSetup setup, int pageNumber, int pageCount)
        {
            using (var graphics = XGraphics.FromPdfPage(page))
            {
                var font = new XFont("Arial", 8, XFontStyleEx.Regular);
                var left = setup.LeftMargin * PointsPerInch;
                var width = page.Width.Point - left - setup.RightMargin * PointsPerInch;
                var headerBox = new XRect(left, setup.HeaderMargin * PointsPerInch, width, 12);
                var footerBox = new XRect(left, page.Height.Point - setup.FooterMargin * PointsPerInch - 12, width, 12);
                Draw(graphics, font, setup.LeftHeader, headerBox, XStringFormats.TopLeft, pageNumber, pageCount);
                Draw(graphics, font, setup.CenterHeader, headerBox, XStringFormats.TopCenter, pageNumber, pageCount);
                Draw(graphics, font, setup.RightHeader, headerBox, XStringFormats.TopRight, pageNumber, pageCount);
                Draw(graphics, font, setup.LeftFooter, footerBox, XStringFormats.TopLeft, pageNumber, pageCount);
                Draw(graphics, font, setup.CenterFooter, footerBox, XStringFormats.TopCenter, pageNumber, pageCount);
                Draw(graphics, font, setup.RightFooter, footerBox, XStringFormats.TopRight, pageNumber, pageCount);
            }
        }

        private static void Draw(XGraphics graphics, XFont font, string text, XRect box, XStringFormat format, int pageNumber, int pageCount)
        {
            var plain = HeaderFooterText(text, pageNumber, pageCount);
            if (!string.IsNullOrWhiteSpace(plain))
            {
                graphics.DrawString(plain.Replace("\r", "").Replace("\n", " "), font, XBrushes.Black, box, format);
            }
        }

        /// <summary>Turns Excel header/footer codes into text: page number and count; font and style codes are dropped.</summary>
        internal static string HeaderFooterText(string text, int pageNumber, int pageCount)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            text = text.Replace("&&", "\u0001").Replace("&P", pageNumber.ToString()).Replace("&N", pageCount.ToString());
            text = Regex.Replace(text, "&\"[^\"]*\"|&[0-9]+|&[A-Za-z]", string.Empty);
            return text.Replace("\u0001", "&");
        }

        private static IEnumerable<int> TitleRows(string printTitleRows)
        {
            var match = Regex.Match(printTitleRows ?? string.Empty, @"^\$?(\d+):\$?(\d+)$");
            if (!match.Success)
            {
                return Enumerable.Empty<int>();
            }
            var first = int.Parse(match.Groups[1].Value);
            var last = int.Parse(match.Groups[2].Value);
            return Enumerable.Range(first, Math.Max(0, last - first + 1));
        }

        private static (double width, double height) PaperSize(ExcelPaperSize paperSize, ExcelPageOrientation orientation)
        {
            (double w, double h) size;
            switch (paperSize)
            {
                case ExcelPaperSize.PaperLetter:
                case ExcelPaperSize.PaperLetterSmall: size = (612, 792); break;
                case ExcelPaperSize.PaperLegal: size = (612, 1008); break;
                case ExcelPaperSize.PaperTabloid: size = (792, 1224); break;
                case ExcelPaperSize.PaperLedger: size = (1224, 792); break;
                case ExcelPaperSize.PaperStatement: size = (396, 612); break;
                case ExcelPaperSize.PaperExecutive: size = (522, 756); break;
                case ExcelPaperSize.PaperA3: size = (842, 1191); break;
                case ExcelPaperSize.PaperA5: size = (420, 595); break;
                case ExcelPaperSize.PaperB4: size = (729, 1032); break;
                case ExcelPaperSize.PaperB5: size = (516, 729); break;
                default: size = (595, 842); break;
            }
            return orientation == ExcelPageOrientation.Landscape ? (size.h, size.w) : size;
        }

        /// <summary>PDFsharp finds no fonts of its own off Windows: fall back to the machine's DejaVu (or Windows) fonts.</summary>
        private static void EnsureFonts()
        {
            lock (FontLock)
            {
                if (GlobalFontSettings.FallbackFontResolver == null)
                {
                    GlobalFontSettings.FallbackFontResolver = new SystemFontResolver();
                }
            }
        }
    }

    internal class SystemFontResolver : IFontResolver
    {
        private static readonly string[][] Candidates =
        {
            new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", @"C:\Windows\Fonts\arial.ttf" },
            new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf", @"C:\Windows\Fonts\arialbd.ttf" }
        };

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(isBold ? "Sans-Bold" : "Sans");
        }

        public byte[] GetFont(string faceName)
        {
            var paths = Candidates[faceName == "Sans-Bold" ? 1 : 0];
            var path = paths.FirstOrDefault(System.IO.File.Exists)
                ?? throw new InvalidOperationException("No font file found for PDF output: " + string.Join(", ", paths));
            return System.IO.File.ReadAllBytes(path);
        }
    }
}
