/*
 * Adds a conditional format to the command's cell range that turns the font red whenever a cell's
 * value is below zero. The command carries only the range. The handler appends one new condition
 * to it.
 */
using Syncfusion.XlsIO;
using Dorlavex.Exports.Colours;
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.CellStyling
{
    internal class CellRangeBasedCommand
    {
        public IRange Cells { get; set; }
    }

    internal class SetNegativeValueStyling : ICommandHandler<CellRangeBasedCommand>
    {
        public void Handle(CellRangeBasedCommand command)
        {
            var conditionalFormat = command
                .Cells
                .ConditionalFormats
                .AddCondition();

            conditionalFormat.FormatType = ExcelCFType.CellValue;
            // The comparison value is the literal 0, so each cell is tested against zero; for
            // example, -5 turns red and 0 does not.
            conditionalFormat.FirstFormula = "0";
            conditionalFormat.Operator = ExcelComparisonOperator.Less;
            conditionalFormat.FontColorRGB = StandardColours.Red.ColorValue;
        }
    }
}
