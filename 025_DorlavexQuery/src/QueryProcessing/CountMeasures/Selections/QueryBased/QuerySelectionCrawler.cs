/*
 * Walks every criterion in a query's selections, locked selections and matrix criteria. Each one
 * goes to every registered populater that supports its type, together with an And or Or
 * restriction condition. Group criteria with a GroupBy condition are flattened, and each member is
 * handed over under And. Any other criterion gets Or when its condition sorts before GroupBy, and
 * And otherwise. The populaters write into the QuerySelections from the command.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased
{
    internal class QuerySelectionCrawler : ICommandHandler<QuerySelectionCrawlerCommand>
    {
        public QuerySelectionCrawler(IEnumerable<IQuerySelectionUser> querySelectionUsers)
        {
            QuerySelectionUsers = querySelectionUsers;
        }

        private IEnumerable<IQuerySelectionUser> QuerySelectionUsers { get; }

        public void Handle(QuerySelectionCrawlerCommand command)
        {
            // A query with no lists, or only null entries, yields nothing, and no populater is
            // called.
            IEnumerable<QueryXml.Criteria> selectionsToApply = GetSelectionsToApply(command.Query);

            foreach (QueryXml.Criteria selection in selectionsToApply)
            {
                // Until advanced 'smart' group-by criteria are supported, for now we will treat the group criteria
                // as a flat list, ignaring the group-by condition and simply applying 'and'.
                if (selection.Type == QueryXml.CriteriaType.Group && IsGroupSelectionSupported(selection))
                {
                    // Members are handled under the group's dimension rather than their own, and
                    // under And whatever their own condition is.
                    var groupByCriteria = (List<QueryXml.Criteria>)selection.Selections;
                    foreach (QueryXml.Criteria groupedCriteria in groupByCriteria)
                    {
                        HandleSelection(command.QuerySelections, groupedCriteria, selection.Dimension, RestrictionCondition.And);
                    }
                }
                else
                {
                    // A Group criterion whose condition is not GroupBy also ends up here. It is
                    // passed on whole, not flattened.
                    RestrictionCondition appliedCondition;
                    // Only the conditions ordered before GroupBy are applied as "or"; every other condition
                    // can safely be treated as "and" when considering mass requirements.
                    if (selection.Condition < QueryXml.Condition.GroupBy)
                    {
                        appliedCondition = RestrictionCondition.Or;
                    }
                    else
                    {
                        appliedCondition = RestrictionCondition.And;
                    }

                    HandleSelection(command.QuerySelections, selection, selection.Dimension, appliedCondition);
                }
            }
        }

        private static IEnumerable<QueryXml.Criteria> GetSelectionsToApply(QueryXml query)
        {
            // Missing lists are treated as empty, so no null checks are needed further on.
            var selections = query.Selections ?? new SelectionsList();
            var locked = query.LockSelections ?? new SelectionsList();
            var matrix = query.Matrix?.CriteriaList ?? new SelectionsList();

            // The order is selections, then locked selections, then matrix criteria. Duplicates
            // are not removed, so a criterion listed twice is handled twice.
            return selections.Concat(locked).Concat(matrix).Where(selection => selection != null);
        }

        private void HandleSelection(QuerySelections querySelections, QueryXml.Criteria selection, string selectionDimension, RestrictionCondition condition)
        {
            foreach (IQuerySelectionUser selectionUser in QuerySelectionUsers)
            {
                // A criterion may reach several populaters, or none at all when no populater
                // supports its type.
                if (selectionUser.IsSelectionTypeSupported(selection.Type))
                {
                    selectionUser.PopulateSelection(querySelections, selection, selectionDimension, condition);
                }
            }
        }

        private bool IsGroupSelectionSupported(QueryXml.Criteria selection)
        {
            return selection.Condition == QueryXml.Condition.GroupBy;
        }
    }
}
