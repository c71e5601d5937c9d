/*
 * Turns the query's date and user name into left, centre and right footer strings by calling
 * GenerateFormattedString for each section.
 */
using Shared.CQS;

namespace Dorlavex.Exports.Workbooks.PDF.Footer
{
	internal class GenerateFooterComponents : IQueryHandler<GenerateFooterComponentsQuery, FooterComponents>
	{
		public FooterComponents Handle(GenerateFooterComponentsQuery query)
		{
			return new FooterComponents
			{
				FooterLeft = GenerateFormattedString.FooterLeft(query.DatePrinted),
				FooterCentre = GenerateFormattedString.FooterCentre(query.UserDisplayName),
				FooterRight = GenerateFormattedString.FooterRight()
			};
		}
	}
}
