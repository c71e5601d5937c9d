/*
 * Sets or clears the block of rows that repeats at the top of each printed page of a worksheet.
 */
using Shared.CQS;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class SetRepeatingRows : ICommandHandler<SetRepeatingRowsCommand>
	{
		public void Handle(SetRepeatingRowsCommand command)
		{
			if (command.HeaderRowCount > 0)
			{
				// With the first header row at 4 and a count of 2, last is 5 and the print titles
				// become "$4:$5".
				int last = command.FirstHeaderRowIndex + command.HeaderRowCount - 1;
				string repeatingTitles = $"${command.FirstHeaderRowIndex}:${last}";
				command.WorkSheet.PageSetup.PrintTitleRows = repeatingTitles;

				return;
			}

			command.WorkSheet.PageSetup.PrintTitleRows = null;
		}
	}
}
