/*
 * Carries the workbook, fit-to-page option, orientation and paper size that ApplyScalingOptions
 * applies to each sheet.
 */
using Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class ApplyScalingOptionsCommand
	{
		internal FitToPageOptions FitToPage { get; set; }

		internal ExcelPageOrientation Orientation { get; set; }

		internal ExcelPaperSize PageSize { get; set; }

		internal IWorkbook Workbook { get; set; }
	}
}
