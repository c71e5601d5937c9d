// Stand-in for Spire.Doc.Formatting.CellFormat and Borders: a table cell's shading and borders, written into the
// cell's Open XML properties.
using System.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Formatting
{
    public class CellFormat
    {
        private readonly W.TableCellProperties _properties;
        private Color _backColor = Color.Empty;

        internal CellFormat(W.TableCellProperties properties)
        {
            _properties = properties;
            Borders = new Borders(properties);
        }

        public Borders Borders { get; }

        public Color BackColor
        {
            get => _backColor;
            set
            {
                _backColor = value;
                _properties.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = ColorHex.Of(value) };
            }
        }
    }

    public class Borders
    {
        private readonly W.TableCellProperties _properties;
        private float _lineWidth;

        internal Borders(W.TableCellProperties properties)
        {
            _properties = properties;
        }

        /// <summary>Width in points of every border of the cell; a width makes the borders single lines.</summary>
        public float LineWidth
        {
            get => _lineWidth;
            set
            {
                _lineWidth = value;
                var size = (uint)System.Math.Round(value * 8); // Word measures border widths in eighths of a point
                _properties.TableCellBorders = new W.TableCellBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = size },
                    new W.LeftBorder { Val = W.BorderValues.Single, Size = size },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = size },
                    new W.RightBorder { Val = W.BorderValues.Single, Size = size });
            }
        }
    }

    internal static class ColorHex
    {
        internal static string Of(Color color) => color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
    }
}
