/*
 * Applies a statement's export options to a workbook in two steps. The header title, subtitle and
 * top-right text go to AddHeader. The fit-to-page, orientation and page size settings go to
 * ApplyScalingOptions.
 */
using Dorlavex.Exports.Workbooks.PDF.Header;
using Dorlavex.Exports.Workbooks.PDF.Printing;
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class ApplyExportOptions : ICommandHandler<ApplyExportOptionsCommand>
	{
		public void Handle(ApplyExportOptionsCommand command)
		{
			new AddHeader().Handle(new AddHeaderCommand
			{
				Title = command.StatementExportOptions.Header.Title,
				SubTitle = command.StatementExportOptions.Header.SubTitle,
				TopRight = command.StatementExportOptions.Header.TopRight,
				Workbook = command.Workbook
			});

			new ApplyScalingOptions().Handle(new ApplyScalingOptionsCommand
			{
				FitToPage = command.StatementExportOptions.Scaling.FitToPage,
				Orientation = command.StatementExportOptions.Scaling.Orientation,
				PageSize = command.StatementExportOptions.Scaling.PageSize,
				Workbook = command.Workbook
			});
		}
	}
}
