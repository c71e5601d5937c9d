// Part of the Spire.Doc stand-in: renders the Open XML body as a standalone HTML page for
// Document.SaveToStream(stream, FileFormat.Html) - paragraphs with their indents and alignment, runs with bold and
// colour, tables with cell shading and borders. The stand-in's documents hold no images, so ImageEmbedded has
// nothing to embed.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    /// <summary>
    /// Builds the whole page in memory, then writes it to the stream as UTF-8 without a byte order
    /// mark; only paragraphs and tables are drawn, any other body child is dropped, and runs keep
    /// only bold and colour.
    /// </summary>
    internal static class HtmlWriter
    {
        /// <summary>
        /// The options are not read in this stub.
        /// </summary>
        internal static void Write(W.Body body, HtmlExportOptions options, Stream stream)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"/></head><body>\n");
            WriteBlocks(body, html);
            html.Append("</body></html>\n");

            var bytes = new UTF8Encoding(false).GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBlocks(OpenXmlElement container, StringBuilder html)
        {
            foreach (var element in container.ChildElements)
            {
                if (element is W.Paragraph paragraph)
                {
                    WriteParagraph(paragraph, html);
                }
                else if (element is W.Table table)
                {
                    WriteTable(table, html);
                }
            }
        }

        private static void WriteTable(W.Table table, StringBuilder html)
        {
            html.Append("<table style=\"border-collapse:collapse;width:100%\">\n");
            foreach (var row in table.Elements<W.TableRow>())
            {
                html.Append("<tr>");
                foreach (var cell in row.Elements<W.TableCell>())
                {
                    var style = new StringBuilder();
                    var properties = cell.TableCellProperties;
                    var fill = properties?.Shading?.Fill?.Value;
                    if (!string.IsNullOrEmpty(fill) && fill != "auto")
                    {
                        style.Append("background-color:#").Append(fill).Append(';');
                    }
                    // The top border's width stands for all four sides, since Borders.LineWidth
                    // writes one size to each; a size of 4 eighths gives 0.5pt.
                    var border = properties?.TableCellBorders?.TopBorder;
                    if (border?.Size != null)
                    {
                        style.Append("border:").Append(Points(border.Size.Value / 8.0)).Append(" solid #000;");
                    }
                    html.Append("<td style=\"").Append(style).Append("\">");
                    WriteBlocks(cell, html);
                    html.Append("</td>");
                }
                html.Append("</tr>\n");
            }
            html.Append("</table>\n");
        }

        private static void WriteParagraph(W.Paragraph paragraph, StringBuilder html)
        {
            var style = new StringBuilder("margin:0;");
            var properties = paragraph.ParagraphProperties;
            var indentation = properties?.Indentation;
            if (indentation?.Left?.Value != null)
            {
                style.Append("margin-left:").Append(Points(int.Parse(indentation.Left.Value) / 20.0)).Append(';');
            }
            if (indentation?.Right?.Value != null)
            {
                style.Append("margin-right:").Append(Points(int.Parse(indentation.Right.Value) / 20.0)).Append(';');
            }
            var justification = properties?.Justification?.Val?.Value;
            if (justification == W.JustificationValues.Right)
            {
                style.Append("text-align:right;");
            }
            else if (justification == W.JustificationValues.Center)
            {
                style.Append("text-align:center;");
            }
            else if (justification == W.JustificationValues.Both || justification == W.JustificationValues.Distribute)
            {
                style.Append("text-align:justify;");
            }

            html.Append("<p style=\"").Append(style).Append("\">");
            foreach (var run in paragraph.Elements<W.Run>())
            {
                var runStyle = new StringBuilder();
                if (run.RunProperties?.Bold != null)
                {
                    runStyle.Append("font-weight:bold;");
                }
                var color = run.RunProperties?.Color?.Val?.Value;
                if (!string.IsNullOrEmpty(color) && color != "auto")
                {
                    runStyle.Append("color:#").Append(color).Append(';');
                }
                var text = WebUtility.HtmlEncode(string.Concat(run.Elements<W.Text>().Select(t => t.Text)));
                if (runStyle.Length == 0)
                {
                    html.Append(text);
                }
                else
                {
                    html.Append("<span style=\"").Append(runStyle).Append("\">").Append(text).Append("</span>");
                }
            }
            html.Append("</p>");
        }

        private static string Points(double value) => value.ToString("0.##", CultureInfo.InvariantCulture) + "pt";
    }
}
