// Stand-in for Spire.Xls.CellStyle and ExcelFont: the style of a range, written through to the ClosedXML style of
// every cell in it.
using System.Drawing;
using ClosedXML.Excel;

namespace Spire.Xls
{
    /// <summary>
    /// Holds no state of its own, so the fresh instance made on each CellRange.Style access sees
    /// the same cells; getters read the first cell and setters write the whole range.
    /// </summary>
    public class CellStyle
    {
        private readonly IXLRange _range;

        internal CellStyle(IXLRange range)
        {
            _range = range;
            Font = new ExcelFont(range);
        }

        public ExcelFont Font { get; }

        public HorizontalAlignType HorizontalAlignment
        {
            get
            {
                switch (_range.FirstCell().Style.Alignment.Horizontal)
                {
                    case XLAlignmentHorizontalValues.Left: return HorizontalAlignType.Left;
                    case XLAlignmentHorizontalValues.Center: return HorizontalAlignType.Center;
                    case XLAlignmentHorizontalValues.Right: return HorizontalAlignType.Right;
                    case XLAlignmentHorizontalValues.Fill: return HorizontalAlignType.Fill;
                    case XLAlignmentHorizontalValues.Justify: return HorizontalAlignType.Justify;
                    case XLAlignmentHorizontalValues.CenterContinuous: return HorizontalAlignType.CenterAcrossSelection;
                    case XLAlignmentHorizontalValues.Distributed: return HorizontalAlignType.Distributed;
                    default: return HorizontalAlignType.General;
                }
            }
            set
            {
                XLAlignmentHorizontalValues alignment;
                switch (value)
                {
                    case HorizontalAlignType.Left: alignment = XLAlignmentHorizontalValues.Left; break;
                    case HorizontalAlignType.Center: alignment = XLAlignmentHorizontalValues.Center; break;
                    case HorizontalAlignType.Right: alignment = XLAlignmentHorizontalValues.Right; break;
                    case HorizontalAlignType.Fill: alignment = XLAlignmentHorizontalValues.Fill; break;
                    case HorizontalAlignType.Justify: alignment = XLAlignmentHorizontalValues.Justify; break;
                    case HorizontalAlignType.CenterAcrossSelection: alignment = XLAlignmentHorizontalValues.CenterContinuous; break;
                    case HorizontalAlignType.Distributed: alignment = XLAlignmentHorizontalValues.Distributed; break;
                    default: alignment = XLAlignmentHorizontalValues.General; break;
                }
                _range.Style.Alignment.Horizontal = alignment;
            }
        }

        public VerticalAlignType VerticalAlignment
        {
            get
            {
                switch (_range.FirstCell().Style.Alignment.Vertical)
                {
                    case XLAlignmentVerticalValues.Top: return VerticalAlignType.Top;
                    case XLAlignmentVerticalValues.Center: return VerticalAlignType.Center;
                    case XLAlignmentVerticalValues.Justify: return VerticalAlignType.Justify;
                    case XLAlignmentVerticalValues.Distributed: return VerticalAlignType.Distributed;
                    // Any vertical value without a match here reads as Bottom.
                    default: return VerticalAlignType.Bottom;
                }
            }
            set
            {
                XLAlignmentVerticalValues alignment;
                switch (value)
                {
                    case VerticalAlignType.Top: alignment = XLAlignmentVerticalValues.Top; break;
                    case VerticalAlignType.Center: alignment = XLAlignmentVerticalValues.Center; break;
                    case VerticalAlignType.Justify: alignment = XLAlignmentVerticalValues.Justify; break;
                    case VerticalAlignType.Distributed: alignment = XLAlignmentVerticalValues.Distributed; break;
                    default: alignment = XLAlignmentVerticalValues.Bottom; break;
                }
                _range.Style.Alignment.Vertical = alignment;
            }
        }

        /// <summary>The cell shading (a solid fill).</summary>
        public Color Color
        {
            get => _range.FirstCell().Style.Fill.BackgroundColor.Color;
            // Setting a colour also makes the fill pattern solid, so the colour shows.
            set => _range.Style.Fill.SetBackgroundColor(XLColor.FromColor(value)).Fill.SetPatternType(XLFillPatternValues.Solid);
        }
    }

    public class ExcelFont
    {
        private readonly IXLRange _range;

        internal ExcelFont(IXLRange range)
        {
            _range = range;
        }

        public bool IsBold
        {
            get => _range.FirstCell().Style.Font.Bold;
            set => _range.Style.Font.Bold = value;
        }
    }
}
