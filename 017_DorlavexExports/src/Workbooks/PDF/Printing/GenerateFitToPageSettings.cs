/*
 * Translates a fit-to-page option into a flag and page limits. Original turns fitting off.
 * FitToPageWidth squeezes the sheet to one page wide with no height limit. FitToOnePage squeezes
 * it to one page each way.
 */
using Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions;
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class GenerateFitToPageSettings : IQueryHandler<GenerateFitToPageSettingsQuery, FitToPageSettings>
	{
		public FitToPageSettings Handle(GenerateFitToPageSettingsQuery query)
		{
			FitToPageSettings fitToPageSettings = new FitToPageSettings();

			switch (query.FitToPageOption)
			{
				case FitToPageOptions.Original:
					fitToPageSettings.FitToPage = false;
					// In Excel, a page limit of 0 places no constraint on that direction.
					fitToPageSettings.FitToPagesWide = 0;
					fitToPageSettings.FitToPagesTall = 0;
					break;

				case FitToPageOptions.FitToPageWidth:
					fitToPageSettings.FitToPage = true;
					fitToPageSettings.FitToPagesWide = 1;
					fitToPageSettings.FitToPagesTall = 0;
					break;

				case FitToPageOptions.FitToOnePage:
					fitToPageSettings.FitToPage = true;
					fitToPageSettings.FitToPagesWide = 1;
					fitToPageSettings.FitToPagesTall = 1;
					break;
			}

			// An option not listed in the switch keeps the defaults, which are fitting off and
			// both limits 0, the same as Original.
			return fitToPageSettings;
		}
	}
}
