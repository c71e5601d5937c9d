// Stand-in for Spire.Doc.Formatting.CharacterFormat: a text run's weight and colour, written into its Open XML run
// properties.
using System.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Formatting
{
    /// <summary>
    /// Getters return the last values set, not what the run's XML holds; setters create the run
    /// properties on first use.
    /// </summary>
    public class CharacterFormat
    {
        private readonly W.Run _run;
        private bool _bold;
        private Color _textColor = Color.Empty;

        internal CharacterFormat(W.Run run)
        {
            _run = run;
        }

        private W.RunProperties Properties => _run.RunProperties ?? (_run.RunProperties = new W.RunProperties());

        public bool Bold
        {
            get => _bold;
            set
            {
                _bold = value;
                Properties.Bold = value ? new W.Bold() : null;
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                Properties.Color = new W.Color { Val = ColorHex.Of(value) };
            }
        }
    }
}
