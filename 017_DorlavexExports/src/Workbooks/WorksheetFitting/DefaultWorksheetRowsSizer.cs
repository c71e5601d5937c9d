/*
 * Autofits every used row and adds padding, capped at a maximum row height.
 */
using Shared.CQS;
using Syncfusion.XlsIO;
using System;
using System.Linq;

namespace Dorlavex.Exports.Workbooks.WorksheetFitting
{
	internal class DefaultWorksheetRowsSizer : ICommandHandler<IWorksheet>
	{
		public void Handle(IWorksheet worksheet)
		{
			worksheet.UsedRange.AutofitRows();

			for (int i = 1; i < worksheet.Rows.Count() + 1; i++)
			{
				var r = worksheet.Rows[i - 1];

				// Rows with zero height stay hidden, because padding them would make them visible
				// again.
				if (r.RowHeight != 0.0)
				{
					r.RowHeight = Math.Min(SizingConstants.MAX_ROW_HEIGHT, r.RowHeight + SizingConstants.CELL_PADDING);
				}
			}
		}
	}
}
