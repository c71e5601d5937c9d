/*
 * Holds the three formatted footer sections that GenerateFooterComponents returns.
 */
namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	internal class FooterComponents
	{
		internal string FooterCentre { get; set; }

		internal string FooterLeft { get; set; }

		internal string FooterRight { get; set; }
	}
}
