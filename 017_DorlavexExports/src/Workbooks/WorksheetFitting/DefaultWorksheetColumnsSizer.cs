using Shared.CQS;
using Syncfusion.XlsIO;
using System;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.WorksheetFitting
{
	/// <summary>
	/// Autofits, then widens every column by three units, capped at 255.
	/// </summary>
	internal class DefaultWorksheetColumnsSizer : ICommandHandler<IWorksheet>
	{
		public void Handle(IWorksheet worksheet)
		{
			worksheet.UsedRange.AutofitColumns();

			// https://www.syncfusion.com/forums/122514/autofitcolumns-does-not-consider-column-header
			// Add padding to all columns
			for (int i = 1; i < worksheet.Columns.Count() + 1; i++)
			{
				// Columns is zero-based while the loop counter starts at one.
				var column = worksheet.Columns[i - 1];

				// Setting maximum column width to 255.  Column widths seemingly cannot be measured in the same way pixels
				// can.  The glyph which takes up the most horizontal space within the excel default font in excel is 'Q'.
				// When measuring the character '0's, which have huge variation in how useful a size measurement of
				// a single character is (characters range from 7 pixels to 13 pixels wide), the ratio of characters to columns can range from 1:3 to 1:11.
				// Sticking with 255 to be absolutely conservative, but it's very possible this could be higher.
				column.ColumnWidth = Math.Min(SizingConstants.MAX_COLUMN_WIDTH, column.ColumnWidth + SizingConstants.CELL_PADDING);
			}
		}
	}
}
