/*
 * Holds the fit-to-page flag and page limits that are copied into a worksheet's page setup.
 */
namespace Dorlavex.Exports.Workbooks.PDF.Printing
{
	internal class FitToPageSettings
	{
		internal bool FitToPage { get; set; }

		internal int FitToPagesTall { get; set; }

		internal int FitToPagesWide { get; set; }
	}
}
