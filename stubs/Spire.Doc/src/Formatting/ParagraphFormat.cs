// Stand-in for Spire.Doc.Formatting.ParagraphFormat: a paragraph's indents (in points) and alignment, written into
// its Open XML paragraph properties.
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Formatting
{
    /// <summary>
    /// Getters return the last values set, not what the XML holds; setters write points as rounded
    /// twips, so 1.5 pt becomes 30, and Justify is written as Word's Both.
    /// </summary>
    public class ParagraphFormat
    {
        private readonly W.Paragraph _paragraph;
        private float _leftIndent, _rightIndent;
        private HorizontalAlignment _alignment = HorizontalAlignment.Left;

        internal ParagraphFormat(W.Paragraph paragraph)
        {
            _paragraph = paragraph;
        }

        private W.ParagraphProperties Properties => _paragraph.ParagraphProperties ?? (_paragraph.ParagraphProperties = new W.ParagraphProperties());

        private W.Indentation Indentation => Properties.Indentation ?? (Properties.Indentation = new W.Indentation());

        public float LeftIndent
        {
            get => _leftIndent;
            set
            {
                _leftIndent = value;
                Indentation.Left = Twips(value);
            }
        }

        public float RightIndent
        {
            get => _rightIndent;
            set
            {
                _rightIndent = value;
                Indentation.Right = Twips(value);
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get => _alignment;
            set
            {
                _alignment = value;
                W.JustificationValues justification;
                switch (value)
                {
                    case HorizontalAlignment.Center: justification = W.JustificationValues.Center; break;
                    case HorizontalAlignment.Right: justification = W.JustificationValues.Right; break;
                    case HorizontalAlignment.Justify: justification = W.JustificationValues.Both; break;
                    case HorizontalAlignment.Distribute: justification = W.JustificationValues.Distribute; break;
                    default: justification = W.JustificationValues.Left; break;
                }
                Properties.Justification = new W.Justification { Val = justification };
            }
        }

        private static string Twips(float points) => ((int)System.Math.Round(points * 20)).ToString();
    }
}
