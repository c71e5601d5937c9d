/*
 * Builds the left and right header strings from the title, subtitle and top-right text, then
 * applies them to every worksheet in the workbook. The centre header is left as it was.
 */
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	public class AddHeader : ICommandHandler<AddHeaderCommand>
	{
		public void Handle(AddHeaderCommand command)
		{
			var queryHandler = new GenerateHeaderComponents();
			var components = queryHandler.Handle(new GenerateHeaderComponentsQuery()
			{
				Title = command.Title,
				SubTitle = command.SubTitle,
				TopRight = command.TopRight
			});

			foreach (IWorksheet worksheet in command.Workbook.Worksheets)
			{
				worksheet.PageSetup.LeftHeader = components.HeaderLeft;
				worksheet.PageSetup.RightHeader = components.HeaderRight;
			}
		}
	}
}
