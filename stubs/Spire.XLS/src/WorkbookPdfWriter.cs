// Part of the Spire.XLS stand-in: draws each worksheet's used cells as a grid on A4 pages with PDFsharp, for
// Workbook.SaveToStream(stream, FileFormat.PDF). Cell texts are shown as formatted, with bold, alignment, shading and
// merged areas; columns wider than the page are scaled down to fit it.
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Spire.Xls
{
    internal static class WorkbookPdfWriter
    {
        private const double PageWidth = 595;
        private const double PageHeight = 842;
        private const double Margin = 36;
        private const double PointsPerWidthUnit = 5.25; // one Excel column width unit is about 7 pixels at 96 dpi
        private const double FontSize = 8;
        private static readonly object FontLock = new object();

        internal static void Write(Workbook workbook, Stream stream)
        {
            lock (FontLock)
            {
                if (GlobalFontSettings.FallbackFontResolver == null)
                {
                    GlobalFontSettings.FallbackFontResolver = new SansFontResolver();
                }
            }

            var document = new PdfDocument();
            foreach (var sheet in workbook.Worksheets)
            {
                DrawSheet(document, sheet.XL);
            }
            if (document.PageCount == 0)
            {
                document.AddPage();
            }
            document.Save(stream, false);
        }

        private static void DrawSheet(PdfDocument document, IXLWorksheet sheet)
        {
            var lastRow = sheet.LastRowUsed()?.RowNumber() ?? 0;
            var lastColumn = sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
            if (lastRow == 0 || lastColumn == 0)
            {
                return;
            }

            var widths = Enumerable.Range(1, lastColumn).Select(c => sheet.Column(c).Width * PointsPerWidthUnit).ToArray();
            var scale = Math.Min(1, (PageWidth - 2 * Margin) / Math.Max(1, widths.Sum()));
            widths = widths.Select(w => w * scale).ToArray();
            var lefts = new double[lastColumn + 1];
            lefts[0] = Margin;
            for (var c = 1; c <= lastColumn; c++)
            {
                lefts[c] = lefts[c - 1] + widths[c - 1];
            }

            var regular = new XFont("Sans", FontSize, XFontStyleEx.Regular);
            var bold = new XFont("Sans", FontSize, XFontStyleEx.Bold);
            var gridPen = new XPen(XColors.LightGray, 0.5);

            XGraphics graphics = null;
            var top = 0d;
            for (var r = 1; r <= lastRow; r++)
            {
                var row = sheet.Row(r);
                if (row.IsHidden)
                {
                    continue;
                }
                var height = Math.Max(FontSize + 4, row.Height);
                if (graphics == null || top + height > PageHeight - Margin)
                {
                    graphics?.Dispose();
                    var page = document.AddPage();
                    // Every page is A4 portrait with 36-point margins on all sides, whereas
                    // Spire.XLS takes each sheet's paper size, orientation and margins from its
                    // PageSetup.
                    page.Width = XUnit.FromPoint(PageWidth);
                    page.Height = XUnit.FromPoint(PageHeight);
                    graphics = XGraphics.FromPdfPage(page);
                    top = Margin;
                }

                for (var c = 1; c <= lastColumn; c++)
                {
                    var cell = sheet.Cell(r, c);
                    var width = widths[c - 1];
                    var merged = cell.MergedRange();
                    if (merged != null)
                    {
                        var first = merged.RangeAddress.FirstAddress;
                        if (first.RowNumber != r || first.ColumnNumber != c)
                        {
                            continue;
                        }
                        var mergedLast = Math.Min(lastColumn, merged.RangeAddress.LastAddress.ColumnNumber);
                        width = lefts[mergedLast] - lefts[c - 1];
                    }

                    var rect = new XRect(lefts[c - 1], top, width, height);
                    var style = cell.Style;
                    if (style.Fill.PatternType == XLFillPatternValues.Solid && style.Fill.BackgroundColor.ColorType == XLColorType.Color)
                    {
                        var fill = style.Fill.BackgroundColor.Color;
                        graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(fill.A, fill.R, fill.G, fill.B)), rect);
                    }
                    graphics.DrawRectangle(gridPen, rect);

                    // Line breaks in a cell become spaces, and the text is drawn on one line
                    // clipped to its cell, whereas Spire.XLS wraps the text of cells set to wrap.
                    var text = cell.GetFormattedString().Replace("\r\n", " ").Replace('\n', ' ');
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    var state = graphics.Save();
                    graphics.IntersectClip(rect);
                    // Only the bold flag is taken from the cell's font; text is always drawn in
                    // black at 8 points, whereas Spire.XLS draws each cell's own font, size and
                    // colour.
                    graphics.DrawString(text, style.Font.Bold ? bold : regular, XBrushes.Black,
                        new XRect(rect.X + 2, rect.Y, Math.Max(0, rect.Width - 4), rect.Height), Alignment(cell));
                    graphics.Restore(state);
                }
                top += height;
            }
            graphics?.Dispose();
        }

        private static XStringFormat Alignment(IXLCell cell)
        {
            switch (cell.Style.Alignment.Horizontal)
            {
                case XLAlignmentHorizontalValues.Center:
                case XLAlignmentHorizontalValues.CenterContinuous:
                    return XStringFormats.Center;
                case XLAlignmentHorizontalValues.Right:
                    return XStringFormats.CenterRight;
                case XLAlignmentHorizontalValues.General:
                    return cell.DataType == XLDataType.Number || cell.DataType == XLDataType.DateTime
                        ? XStringFormats.CenterRight
                        : XStringFormats.CenterLeft;
                default:
                    return XStringFormats.CenterLeft;
            }
        }

        /// <summary>Gives PDFsharp a sans-serif font file from the machine for every face the writer asks for.</summary>
        private class SansFontResolver : IFontResolver
        {
            private static readonly string[] RegularFiles = { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", @"C:\Windows\Fonts\arial.ttf" };
            private static readonly string[] BoldFiles = { "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf", @"C:\Windows\Fonts\arialbd.ttf" };

            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(bold ? "SpireSansBold" : "SpireSans");
            }

            public byte[] GetFont(string faceName)
            {
                var files = faceName == "SpireSansBold" ? BoldFiles : RegularFiles;
                var file = files.FirstOrDefault(File.Exists)
                    ?? throw new InvalidOperationException("No font file found for PDF output: " + string.Join(", ", files));
                return File.ReadAllBytes(file);
            }
        }
    }
}
