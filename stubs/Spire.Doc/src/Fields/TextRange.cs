// Stand-in for Spire.Doc.Fields.TextRange: a run of text in a paragraph, over an Open XML run.
using Spire.Doc.Formatting;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Fields
{
    public class TextRange
    {
        internal TextRange(string text)
        {
            XL = new W.Run(new W.Text(text ?? "") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
            CharacterFormat = new CharacterFormat(XL);
        }

        internal W.Run XL { get; }

        public string Text => XL.InnerText;

        public CharacterFormat CharacterFormat { get; }
    }
}
