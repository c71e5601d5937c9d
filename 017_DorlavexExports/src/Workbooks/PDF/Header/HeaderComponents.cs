/*
 * Holds the formatted left and right header strings.
 */
namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	internal class HeaderComponents
	{
		internal string HeaderLeft { get; set; }

		internal string HeaderRight { get; set; }
	}
}
