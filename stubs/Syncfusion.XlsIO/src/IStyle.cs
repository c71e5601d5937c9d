// Stand-in for Syncfusion XlsIO's cell style, font and borders (Syncfusion.XlsIO.IStyle, IFont, IBorders, IBorder),
// each writing straight to the ClosedXML style of the range it came from.
using System.Drawing;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IStyle
    {
        IFont Font { get; }

        Color Color { get; set; }

        ExcelVAlign VerticalAlignment { get; set; }

        ExcelHAlign HorizontalAlignment { get; set; }

        int IndentLevel { get; set; }

        string NumberFormat { get; set; }
    }

    public interface IFont
    {
        string FontName { get; set; }

        double Size { get; set; }

        bool Bold { get; set; }
    }

    public interface IBorders
    {
        IBorder this[ExcelBordersIndex index] { get; }

        Color ColorRGB { get; set; }

        ExcelLineStyle LineStyle { get; set; }
    }

    public interface IBorder
    {
        Color ColorRGB { get; set; }

        ExcelKnownColors Color { get; set; }

        ExcelLineStyle LineStyle { get; set; }
    }

    internal class StyleImpl : IStyle, IFont
    {
        private readonly IXLRange _range;

        internal StyleImpl(IXLRange range)
        {
            _range = range;
        }

        private IXLStyle XL => _range.Style;

        public IFont Font => this;

        public Color Color
        {
            get => XL.Fill.BackgroundColor.Color;
            set => XL.Fill.BackgroundColor = XLColor.FromColor(value);
        }

        public ExcelVAlign VerticalAlignment
        {
            get
            {
                switch (XL.Alignment.Vertical)
                {
                    case XLAlignmentVerticalValues.Top: return ExcelVAlign.VAlignTop;
                    case XLAlignmentVerticalValues.Center: return ExcelVAlign.VAlignCenter;
                    case XLAlignmentVerticalValues.Justify: return ExcelVAlign.VAlignJustify;
                    case XLAlignmentVerticalValues.Distributed: return ExcelVAlign.VAlignDistributed;
                    default: return ExcelVAlign.VAlignBottom;
                }
            }
            set
            {
                switch (value)
                {
                    case ExcelVAlign.VAlignTop: XL.Alignment.Vertical = XLAlignmentVerticalValues.Top; break;
                    case ExcelVAlign.VAlignCenter: XL.Alignment.Vertical = XLAlignmentVerticalValues.Center; break;
                    case ExcelVAlign.VAlignJustify: XL.Alignment.Vertical = XLAlignmentVerticalValues.Justify; break;
                    case ExcelVAlign.VAlignDistributed: XL.Alignment.Vertical = XLAlignmentVerticalValues.Distributed; break;
                    default: XL.Alignment.Vertical = XLAlignmentVerticalValues.Bottom; break;
                }
            }
        }

        public ExcelHAlign HorizontalAlignment
        {
            get
            {
                switch (XL.Alignment.Horizontal)
                {
                    case XLAlignmentHorizontalValues.Left: return ExcelHAlign.HAlignLeft;
                    case XLAlignmentHorizontalValues.Center: return ExcelHAlign.HAlignCenter;
                    case XLAlignmentHorizontalValues.Right: return ExcelHAlign.HAlignRight;
                    case XLAlignmentHorizontalValues.Fill: return ExcelHAlign.HAlignFill;
                    case XLAlignmentHorizontalValues.Justify: return ExcelHAlign.HAlignJustify;
                    case XLAlignmentHorizontalValues.CenterContinuous: return ExcelHAlign.HAlignCenterAcrossSelection;
                    case XLAlignmentHorizontalValues.Distributed: return ExcelHAlign.HAlignDistributed;
                    default: return ExcelHAlign.HAlignGeneral;
                }
            }
            set
            {
                switch (value)
                {
                    case ExcelHAlign.HAlignLeft: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Left; break;
                    case ExcelHAlign.HAlignCenter: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Center; break;
                    case ExcelHAlign.HAlignRight: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Right; break;
                    case ExcelHAlign.HAlignFill: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Fill; break;
                    case ExcelHAlign.HAlignJustify: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Justify; break;
                    case ExcelHAlign.HAlignCenterAcrossSelection: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.CenterContinuous; break;
                    case ExcelHAlign.HAlignDistributed: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.Distributed; break;
                    default: XL.Alignment.Horizontal = XLAlignmentHorizontalValues.General; break;
                }
            }
        }

        public int IndentLevel
        {
            get => XL.Alignment.Indent;
            set => XL.Alignment.Indent = value;
        }

        public string NumberFormat
        {
            get => XL.NumberFormat.Format;
            set => XL.NumberFormat.Format = value;
        }

        public string FontName
        {
            get => XL.Font.FontName;
            set => XL.Font.FontName = value;
        }

        public double Size
        {
            get => XL.Font.FontSize;
            set => XL.Font.FontSize = value;
        }

        public bool Bold
        {
            get => XL.Font.Bold;
            set => XL.Font.Bold = value;
        }
    }

    internal class BordersImpl : IBorders
    {
        private readonly IXLRange _range;

        internal BordersImpl(IXLRange range)
        {
            _range = range;
        }

        public IBorder this[ExcelBordersIndex index] => new BorderImpl(_range, index);

        /// <summary>Sets the colour of every border line of the range, outside and inside.</summary>
        public Color ColorRGB
        {
            get => _range.Style.Border.TopBorderColor.Color;
            set
            {
                var colour = XLColor.FromColor(value);
                _range.Style.Border.OutsideBorderColor = colour;
                _range.Style.Border.InsideBorderColor = colour;
            }
        }

        public ExcelLineStyle LineStyle
        {
            get => FromXL(_range.Style.Border.TopBorder);
            set
            {
                _range.Style.Border.OutsideBorder = ToXL(value);
                _range.Style.Border.InsideBorder = ToXL(value);
            }
        }

        internal static XLBorderStyleValues ToXL(ExcelLineStyle style)
        {
            switch (style)
            {
                case ExcelLineStyle.Thin: return XLBorderStyleValues.Thin;
                case ExcelLineStyle.Medium: return XLBorderStyleValues.Medium;
                case ExcelLineStyle.Dashed: return XLBorderStyleValues.Dashed;
                case ExcelLineStyle.Dotted: return XLBorderStyleValues.Dotted;
                case ExcelLineStyle.Thick: return XLBorderStyleValues.Thick;
                case ExcelLineStyle.Double: return XLBorderStyleValues.Double;
                case ExcelLineStyle.Hair: return XLBorderStyleValues.Hair;
                default: return XLBorderStyleValues.None;
            }
        }

        internal static ExcelLineStyle FromXL(XLBorderStyleValues style)
        {
            switch (style)
            {
                case XLBorderStyleValues.Thin: return ExcelLineStyle.Thin;
                case XLBorderStyleValues.Medium: return ExcelLineStyle.Medium;
                case XLBorderStyleValues.Dashed: return ExcelLineStyle.Dashed;
                case XLBorderStyleValues.Dotted: return ExcelLineStyle.Dotted;
                case XLBorderStyleValues.Thick: return ExcelLineStyle.Thick;
                case XLBorderStyleValues.Double: return ExcelLineStyle.Double;
                case XLBorderStyleValues.Hair: return ExcelLineStyle.Hair;
                default: return ExcelLineStyle.None;
            }
        }
    }

    /// <summary>One edge of a range: the top edge is the top border of its first row, and so on.</summary>
    internal class BorderImpl : IBorder
    {
        private readonly IXLRange _range;
        private readonly ExcelBordersIndex _index;

        internal BorderImpl(IXLRange range, ExcelBordersIndex index)
        {
            _range = range;
            _index = index;
        }

        public Color ColorRGB
        {
            get => GetColour().Color;
            set => SetColour(XLColor.FromColor(value));
        }

        public ExcelKnownColors Color
        {
            // This getter always returns Black in this stub, whatever colour the edge has, unlike
            // XlsIO, which reports the border's own colour.
            get => ExcelKnownColors.Black;
            // The colour is found by the enum name with its underscores removed; a name that
            // matches no System.Drawing colour sets a colour whose ARGB components are all zero,
            // whereas XlsIO sets the named palette colour.
            set => SetColour(XLColor.FromColor(System.Drawing.Color.FromName(value.ToString().Replace("_", ""))));
        }

        public ExcelLineStyle LineStyle
        {
            get
            {
                var border = EdgeStyle().Border;
                switch (_index)
                {
                    case ExcelBordersIndex.EdgeTop: return BordersImpl.FromXL(border.TopBorder);
                    case ExcelBordersIndex.EdgeBottom: return BordersImpl.FromXL(border.BottomBorder);
                    case ExcelBordersIndex.EdgeLeft: return BordersImpl.FromXL(border.LeftBorder);
                    case ExcelBordersIndex.EdgeRight: return BordersImpl.FromXL(border.RightBorder);
                    default: return BordersImpl.FromXL(border.DiagonalBorder);
                }
            }
            set
            {
                var border = EdgeStyle().Border;
                var style = BordersImpl.ToXL(value);
                switch (_index)
                {
                    case ExcelBordersIndex.EdgeTop: border.TopBorder = style; break;
                    case ExcelBordersIndex.EdgeBottom: border.BottomBorder = style; break;
                    case ExcelBordersIndex.EdgeLeft: border.LeftBorder = style; break;
                    case ExcelBordersIndex.EdgeRight: border.RightBorder = style; break;
                    default: border.DiagonalBorder = style; break;
                }
            }
        }

        /// <summary>
        /// Any index other than the four edges falls through to the whole range, and LineStyle and
        /// the colour helpers then act on its diagonal border, whereas XlsIO uses InsideVertical
        /// and InsideHorizontal for the lines between cells.
        /// </summary>
        private IXLStyle EdgeStyle()
        {
            switch (_index)
            {
                case ExcelBordersIndex.EdgeTop: return _range.FirstRow().Style;
                case ExcelBordersIndex.EdgeBottom: return _range.LastRow().Style;
                case ExcelBordersIndex.EdgeLeft: return _range.FirstColumn().Style;
                case ExcelBordersIndex.EdgeRight: return _range.LastColumn().Style;
                default: return _range.Style;
            }
        }

        private XLColor GetColour()
        {
            var border = EdgeStyle().Border;
            switch (_index)
            {
                case ExcelBordersIndex.EdgeTop: return border.TopBorderColor;
                case ExcelBordersIndex.EdgeBottom: return border.BottomBorderColor;
                case ExcelBordersIndex.EdgeLeft: return border.LeftBorderColor;
                case ExcelBordersIndex.EdgeRight: return border.RightBorderColor;
                default: return border.DiagonalBorderColor;
            }
        }

        private void SetColour(XLColor colour)
        {
            var border = EdgeStyle().Border;
            switch (_index)
            {
                case ExcelBordersIndex.EdgeTop: border.TopBorderColor = colour; break;
                case ExcelBordersIndex.EdgeBottom: border.BottomBorderColor = colour; break;
                case ExcelBordersIndex.EdgeLeft: border.LeftBorderColor = colour; break;
                case ExcelBordersIndex.EdgeRight: border.RightBorderColor = colour; break;
                default: border.DiagonalBorderColor = colour; break;
            }
        }
    }
}
