/*
 * Builds both header sections by passing the query's title, subtitle and top-right text to the
 * header GenerateFormattedString.
 */
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.PDF.Header
{
	internal class GenerateHeaderComponents : IQueryHandler<GenerateHeaderComponentsQuery, HeaderComponents>
	{
		public HeaderComponents Handle(GenerateHeaderComponentsQuery query)
		{
			return new HeaderComponents
			{
				HeaderLeft = GenerateFormattedString.HeaderLeft(query.Title, query.SubTitle),
				HeaderRight = GenerateFormattedString.HeaderRight(query.TopRight)
			};
		}
	}
}
