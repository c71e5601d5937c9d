/*
 * Converts the chosen fit-to-page option into page-count settings through
 * GenerateFitToPageSettings. It then applies those settings, together with the orientation and
 * paper size, to the page setup of every worksheet in the workbook. Each sheet receives identical
 * print scaling.
 */
using Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions;
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class ApplyScalingOptions : ICommandHandler<ApplyScalingOptionsCommand>
	{
		public void Handle(ApplyScalingOptionsCommand command)
		{
			var queryHandler = new GenerateFitToPageSettings();
			var fitToPageSettings = queryHandler.Handle(new GenerateFitToPageSettingsQuery()
			{
				FitToPageOption = command.FitToPage
			});

			foreach (IWorksheet worksheet in command.Workbook.Worksheets)
			{
				worksheet.PageSetup.FitToPagesTall = fitToPageSettings.FitToPagesTall;
				worksheet.PageSetup.FitToPagesWide = fitToPageSettings.FitToPagesWide;
				worksheet.PageSetup.IsFitToPage = fitToPageSettings.FitToPage;
				worksheet.PageSetup.Orientation = command.Orientation;
				worksheet.PageSetup.PaperSize = command.PageSize;
			}
		}
	}
}
