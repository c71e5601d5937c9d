/*
 * Carries the title, subtitle and top-right text for header generation.
 */
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	internal class GenerateHeaderComponentsQuery : IQuery<HeaderComponents>
	{
		internal string SubTitle { get; set; }

		internal string Title { get; set; }

		internal string TopRight { get; set; }
	}
}
