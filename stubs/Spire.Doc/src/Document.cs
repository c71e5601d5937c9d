// Stand-in for Spire.Doc.Document, Section, HtmlExportOptions and FileFormat. The document body is an Open XML
// WordprocessingML body; saving writes it as a .docx package (DocumentFormat.OpenXml) or renders it as HTML.
using System;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Paragraphs = Spire.Doc.Documents;

namespace Spire.Doc
{
    public enum FileFormat
    {
        Docx,
        Html
    }

    public class Document : IDisposable
    {
        public Document()
        {
            Body = new W.Body();
        }

        internal W.Body Body { get; }

        public HtmlExportOptions HtmlExportOptions { get; } = new HtmlExportOptions();

        public Section AddSection()
        {
            return new Section(this);
        }

        public void SaveToStream(Stream stream, FileFormat fileFormat)
        {
            if (fileFormat == FileFormat.Html)
            {
                HtmlWriter.Write(Body, HtmlExportOptions, stream);
                return;
            }

            // The package is written to a buffer first: the Open XML SDK closes what it writes to on dispose.
            using (var buffer = new MemoryStream())
            {
                using (var package = WordprocessingDocument.Create(buffer, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var main = package.AddMainDocumentPart();
                    var body = (W.Body)Body.CloneNode(true);
                    foreach (var cell in body.Descendants<W.TableCell>())
                    {
                        TableCell.EnsureParagraph(cell);
                    }
                    main.Document = new W.Document(body);
                    main.Document.Save();
                }
                buffer.Position = 0;
                buffer.CopyTo(stream);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A part of the document's body; what is added to it is appended to the body in order.</summary>
    public class Section
    {
        internal Section(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public Paragraphs.Paragraph AddParagraph()
        {
            var paragraph = new Paragraphs.Paragraph();
            Document.Body.AppendChild(paragraph.XL);
            return paragraph;
        }

        public Table AddTable(bool showBorder)
        {
            var table = new Table(Document, showBorder);
            Document.Body.AppendChild(table.XL);
            return table;
        }
    }

    public class HtmlExportOptions
    {
        /// <summary>Images go into the HTML as data URIs rather than separate files.</summary>
        public bool ImageEmbedded { get; set; }
    }
}
