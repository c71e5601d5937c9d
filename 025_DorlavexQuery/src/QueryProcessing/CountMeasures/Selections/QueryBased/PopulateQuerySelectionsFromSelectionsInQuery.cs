/*
 * Fills a QuerySelections owned by the caller from the query's own selections. It runs the query
 * selection crawler with a single entity selection populater. This is the entity counterpart of
 * the measure conversion, which runs the same crawler with measure populaters.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased
{
    internal class PopulateQuerySelectionsFromSelectionsInQuery : ICommandHandler<PopulateQuerySelectionsFromSelectionsInQueryCommand>
    {
        public void Handle(PopulateQuerySelectionsFromSelectionsInQueryCommand command)
        {
            var selectionUsers = new List<IQuerySelectionUser>();
            // Criteria whose type this populater does not support are passed over by the crawler.
            selectionUsers.Add(new EntitySelectionPopulater());

            var querySelectionCrawler = new QuerySelectionCrawler(selectionUsers);
            querySelectionCrawler.Handle(new QuerySelectionCrawlerCommand()
            {
                Query = command.Query,
                QuerySelections = command.QuerySelections
            });
        }
    }
}
