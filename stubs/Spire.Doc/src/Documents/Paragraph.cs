// Stand-in for Spire.Doc.Documents.Paragraph and HorizontalAlignment over an Open XML WordprocessingML paragraph.
using Spire.Doc.Fields;
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Documents
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify,
        Distribute
    }

    public class Paragraph
    {
        public Paragraph()
        {
            XL = new W.Paragraph();
            Format = new ParagraphFormat(XL);
        }

        internal W.Paragraph XL { get; }

        public ParagraphFormat Format { get; }

        public TextRange AppendText(string text)
        {
            var range = new TextRange(text);
            XL.AppendChild(range.XL);
            return range;
        }
    }
}
