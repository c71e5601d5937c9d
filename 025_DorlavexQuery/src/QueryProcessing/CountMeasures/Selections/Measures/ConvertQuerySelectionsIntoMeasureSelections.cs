/*
 * Fills a QuerySelections owned by the caller with measure selections. It runs the query selection
 * crawler with two populaters, one for plain measures and one for count measures. The crawler
 * hands each criterion to every populater that supports its type.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures.CountMeasures;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class ConvertQuerySelectionsIntoMeasureSelections : ICommandHandler<ConvertQuerySelectionsIntoMeasureSelectionsQuery>
    {
        public void Handle(ConvertQuerySelectionsIntoMeasureSelectionsQuery query)
        {
            // Each criterion reaches the populaters in the order they appear in this list.
            var selectionUsers = new List<Selections.QueryBased.IQuerySelectionUser>();
            selectionUsers.Add(new MeasureSelectionPopulater());
            selectionUsers.Add(new CountMeasureSelectionPopulater());

            var crawler = new Selections.QueryBased.QuerySelectionCrawler(selectionUsers);

            crawler.Handle(new QuerySelectionCrawlerCommand()
            {
                Query = query.Query,
                QuerySelections = query.QuerySelections
            });
        }
    }
}
