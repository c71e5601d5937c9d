/*
 * Builds the three footer strings once from the user name and print date, then writes them into
 * the left, centre and right footers of every worksheet in the workbook. This overwrites any
 * footer that a sheet already had.
 */
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	public class AddFooter : ICommandHandler<AddFooterCommand>
	{
		public void Handle(AddFooterCommand command)
		{
			var queryHandler = new GenerateFooterComponents();
			var footerText = queryHandler.Handle(new GenerateFooterComponentsQuery()
			{
				UserDisplayName = command.UserDisplayName,
				DatePrinted = command.DatePrinted
			});

			foreach (IWorksheet worksheet in command.Workbook.Worksheets)
			{
				worksheet.PageSetup.LeftFooter = footerText.FooterLeft;
				worksheet.PageSetup.CenterFooter = footerText.FooterCentre;
				worksheet.PageSetup.RightFooter = footerText.FooterRight;
			}
		}
	}
}
