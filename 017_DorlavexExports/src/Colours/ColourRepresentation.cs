/*
 * Wraps an HTML-style colour string and converts it to a System.Drawing.Color each time ColorValue
 * is read.
 */
using System.Drawing;

namespace Dorlavex.Exports.Colours
{
    public class ColourRepresentation
    {
        internal ColourRepresentation(string rawValue)
        {
            Raw = rawValue;
        }

        public Color ColorValue => ColorTranslator.FromHtml(Raw);

        public string Raw { get; }
    }
}
