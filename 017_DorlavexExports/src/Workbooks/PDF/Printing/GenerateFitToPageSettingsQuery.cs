/*
 * Carries the fit-to-page option to translate.
 */
using Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions;
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class GenerateFitToPageSettingsQuery : IQuery<FitToPageSettings>
	{
		public FitToPageOptions FitToPageOption { get; set; }
	}
}
