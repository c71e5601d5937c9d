// Stand-in for Spire's conditional format (Spire.Xls.Core.Spreadsheet). Spire lets a caller set a condition's parts
// one by one after adding it; they are gathered here and written once as a ClosedXML conditional format when the
// workbook is saved.
using System.Drawing;
using ClosedXML.Excel;

namespace Spire.Xls.Core.Spreadsheet
{
    /// <summary>
    /// Nothing is written until Workbook.SaveToStream calls Apply, which runs once per condition,
    /// so a second save adds nothing; font and fill colours are written only if they were set.
    /// </summary>
    public class XlsConditionalFormat : IConditionalFormat
    {
        private readonly IXLRange _range;
        private bool _applied, _hasFontColor, _hasBackColor;
        private Color _fontColor, _backColor;

        internal XlsConditionalFormat(IXLRange range)
        {
            _range = range;
        }

        public ConditionalFormatType FormatType { get; set; } = ConditionalFormatType.CellValue;

        public string FirstFormula { get; set; }

        public string SecondFormula { get; set; }

        public ComparisonOperatorType Operator { get; set; }

        public Color FontColor
        {
            get => _fontColor;
            set { _fontColor = value; _hasFontColor = true; }
        }

        public Color BackColor
        {
            get => _backColor;
            set { _backColor = value; _hasBackColor = true; }
        }

        internal void Apply()
        {
            if (_applied)
            {
                return;
            }
            _applied = true;

            var condition = _range.AddConditionalFormat();
            IXLStyle style;
            if (FormatType == ConditionalFormatType.Formula)
            {
                style = condition.WhenIsTrue(FirstFormula);
            }
            else
            {
                switch (Operator)
                {
                    case ComparisonOperatorType.Between: style = condition.WhenBetween(FirstFormula, SecondFormula); break;
                    case ComparisonOperatorType.NotBetween: style = condition.WhenNotBetween(FirstFormula, SecondFormula); break;
                    case ComparisonOperatorType.Equal: style = condition.WhenEquals(FirstFormula); break;
                    case ComparisonOperatorType.NotEqual: style = condition.WhenNotEquals(FirstFormula); break;
                    case ComparisonOperatorType.Greater: style = condition.WhenGreaterThan(FirstFormula); break;
                    case ComparisonOperatorType.Less: style = condition.WhenLessThan(FirstFormula); break;
                    case ComparisonOperatorType.GreaterOrEqual: style = condition.WhenEqualOrGreaterThan(FirstFormula); break;
                    case ComparisonOperatorType.LessOrEqual: style = condition.WhenEqualOrLessThan(FirstFormula); break;
                    default: return;
                }
            }

            if (_hasFontColor)
            {
                style.Font.FontColor = XLColor.FromColor(_fontColor);
            }
            if (_hasBackColor)
            {
                style.Fill.BackgroundColor = XLColor.FromColor(_backColor);
            }
        }
    }
}
