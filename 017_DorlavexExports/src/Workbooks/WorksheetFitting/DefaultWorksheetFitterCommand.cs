/*
 * Carries the worksheet to fit and whether its rows should be autofitted.
 */
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.WorksheetFitting
{
	internal class DefaultWorksheetFitterCommand
	{
		public bool ShouldAutofitRows { get; set; }

		public IWorksheet Worksheet { get; set; }
	}
}
