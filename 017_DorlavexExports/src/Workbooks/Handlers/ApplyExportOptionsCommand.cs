/*
 * Pairs the statement export options with the workbook that ApplyExportOptions changes.
 */
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.Handlers
{
	internal class ApplyExportOptionsCommand
	{
		internal StatementExportOptions StatementExportOptions { get; set; }
		internal IWorkbook Workbook { get; set; }
	}
}
