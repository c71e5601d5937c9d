// Stand-in for Syncfusion XlsIO's conditional formats (Syncfusion.XlsIO.IConditionalFormats, IConditionalFormat).
// XlsIO lets a caller set a condition's parts one by one; they are gathered here and written as one ClosedXML
// conditional format when the workbook is saved.
using System.Drawing;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public interface IConditionalFormats
    {
        IConditionalFormat AddCondition();
    }

    public interface IConditionalFormat
    {
        ExcelCFType FormatType { get; set; }

        string FirstFormula { get; set; }

        string SecondFormula { get; set; }

        ExcelComparisonOperator Operator { get; set; }

        Color FontColorRGB { get; set; }

        Color BackColorRGB { get; set; }
    }

    internal class ConditionalFormatsImpl : IConditionalFormats
    {
        private readonly RangeImpl _range;

        internal ConditionalFormatsImpl(RangeImpl range)
        {
            _range = range;
        }

        public IConditionalFormat AddCondition()
        {
            var format = new ConditionalFormatImpl(_range.XL);
            _range.Sheet.AddConditionalFormat(format);
            return format;
        }
    }

    internal class ConditionalFormatImpl : IConditionalFormat
    {
        private readonly IXLRange _range;
        private bool _hasFontColour, _hasBackColour;
        private Color _fontColour, _backColour;

        internal ConditionalFormatImpl(IXLRange range)
        {
            _range = range;
        }

        public ExcelCFType FormatType { get; set; } = ExcelCFType.CellValue;

        public string FirstFormula { get; set; }

        public string SecondFormula { get; set; }

        public ExcelComparisonOperator Operator { get; set; }

        public Color FontColorRGB
        {
            get => _fontColour;
            set { _fontColour = value; _hasFontColour = true; }
        }

        public Color BackColorRGB
        {
            get => _backColour;
            set { _backColour = value; _hasBackColour = true; }
        }

        internal void Apply()
        {
            var condition = _range.AddConditionalFormat();
            IXLStyle style;
            if (FormatType == ExcelCFType.Formula)
            {
                style = condition.WhenIsTrue(FirstFormula);
            }
            else
            {
                switch (Operator)
                {
                    case ExcelComparisonOperator.Between: style = condition.WhenBetween(FirstFormula, SecondFormula); break;
                    case ExcelComparisonOperator.NotBetween: style = condition.WhenNotBetween(FirstFormula, SecondFormula); break;
                    case ExcelComparisonOperator.Equal: style = condition.WhenEquals(FirstFormula); break;
                    case ExcelComparisonOperator.NotEqual: style = condition.WhenNotEquals(FirstFormula); break;
                    case ExcelComparisonOperator.Greater: style = condition.WhenGreaterThan(FirstFormula); break;
                    case ExcelComparisonOperator.Less: style = condition.WhenLessThan(FirstFormula); break;
                    case ExcelComparisonOperator.GreaterOrEqual: style = condition.WhenEqualOrGreaterThan(FirstFormula); break;
                    case ExcelComparisonOperator.LessOrEqual: style = condition.WhenEqualOrLessThan(FirstFormula); break;
                    default: return;
                }
            }
            // Only font and fill colours reach the rule's style. XlsIO's conditions also carry
            // settings such as bold, italic and underline, which this stub has no properties for.
            if (_hasFontColour)
            {
                style.Font.FontColor = XLColor.FromColor(_fontColour);
            }
            if (_hasBackColour)
            {
                style.Fill.BackgroundColor = XLColor.FromColor(_backColour);
            }
        }
    }
}
