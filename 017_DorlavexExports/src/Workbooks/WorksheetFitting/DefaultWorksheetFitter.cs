/*
 * Fits a worksheet for export. It autofits rows when asked, then calculates formulas with circular
 * references set to throw, and finally autofits and pads the columns. Calculation runs before the
 * column sizing, so formula cells hold values when the widths are measured.
 */
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.WorksheetFitting
{
	internal class DefaultWorksheetFitter : ICommandHandler<DefaultWorksheetFitterCommand>
	{
		public void Handle(DefaultWorksheetFitterCommand command)
		{
			if (command.ShouldAutofitRows)
			{
				new DefaultWorksheetRowsSizer().Handle(command.Worksheet);
			}

			command.Worksheet.EnableSheetCalculations();
			command.Worksheet.CalcEngine.ThrowCircularException = true;
			command.Worksheet.Calculate();
			command.Worksheet.DisableSheetCalculations();

			new DefaultWorksheetColumnsSizer().Handle(command.Worksheet);
		}
	}
}
