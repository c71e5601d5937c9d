/*
 * Adds a conditional format to the command's cell range that fills any cell whose value equals
 * zero with the standard light blue background.
 */
using Dorlavex.Exports.Colours;
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.CellStyling
{
    internal class SetZeroValueStyling : ICommandHandler<CellRangeBasedCommand>
    {
        public void Handle(CellRangeBasedCommand command)
        {
            var conditionalFormat = command
                .Cells
                .ConditionalFormats
                .AddCondition();

            conditionalFormat.FormatType = ExcelCFType.CellValue;
            conditionalFormat.FirstFormula = "0";
            // Equal against 0 matches only exact zeros; 0.001 shown as 0.00 keeps its plain
            // background.
            conditionalFormat.Operator = ExcelComparisonOperator.Equal;
            conditionalFormat.BackColorRGB = StandardColours.Blue.ColorValue;
        }
    }
}
