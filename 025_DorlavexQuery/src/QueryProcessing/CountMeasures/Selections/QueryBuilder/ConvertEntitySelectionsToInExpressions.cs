/*
 * Turns entity ID sets, keyed by dimension, into IN conditions, one for each dimension present in
 * the EntitySelections. The current dimension is tested against the ID column of its own entity
 * table. Every other dimension is tested against its column in the summary view. An empty ID set
 * is replaced by a set holding only -1, so no IN list is ever empty.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBuilder
{
    internal class ConvertEntitySelectionsToInExpressions : IQueryHandler<ConvertEntitySelectionsToInExpressionsQuery, IEnumerable<In>>
    {
        /// <summary>
        /// The value used in place of an empty ID list.
        /// </summary>
        private const int NON_EXISTENT_ENTITY_ID = -1;

        public IEnumerable<In> Handle(ConvertEntitySelectionsToInExpressionsQuery query)
        {
            var expressions = new List<In>();
            QuotedIdentifier entityTable = DorlavexCube.EntityTable.ForDimensionId(query.CurrentDimensionId);
            // The dimensions come from the selections. The current dimension gets a condition only
            // when it has its own entry.
            foreach (int dimensionId in query.EntitySelections.GetDimensionIds())
            {
                ISet<int> selections = query.EntitySelections.GetSelectionIds(dimensionId);
                IQueryFragment toChecked;

                if (dimensionId == query.CurrentDimensionId)
                {
                    toChecked = new Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References.ColumnReference(entityTable, "ID");
                }
                else
                {
                    toChecked = DorlavexCube.SummaryView.Columns.ForDimensionId(dimensionId);
                }

                // Example with current dimension 3 and selections {3: {10, 11}, 5: {}}: this
                // yields ID IN (10, 11) on the entity table of dimension 3, and the summary view
                // column of dimension 5 IN (-1).
                expressions.Add(new In(toChecked, GetSelectionIdsToApply(selections)));
            }

            return expressions;
        }

        private ISet<int> GetSelectionIdsToApply(ISet<int> selectionIds)
        {
            // Count is never negative, so this branch runs only for an empty set. A new set is
            // returned and the input is left unchanged.
            if (selectionIds.Count <= 0)
            {
                return new HashSet<int>()
                {
                    NON_EXISTENT_ENTITY_ID
                };
            }

            return selectionIds;
        }
    }
}
