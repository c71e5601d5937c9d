/*
 * Copies normalized restriction criteria into a QuerySelections as property selections, keyed by
 * each criterion's condition and dimension. Each entity criterion is converted to a
 * PropertySelection, and only those with at least one value are added. DimensionSelection merges
 * selections that share a property and a negation flag.
 */
using System;
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased
{
    internal class PopulateQuerySelectionsFromRestrictions : ICommandHandler<PopulateQuerySelectionsFromRestrictionsCommand>
    {
        public void Handle(PopulateQuerySelectionsFromRestrictionsCommand command)
        {
            // Nothing is added when the restriction, its Value or its dimension split criteria are
            // null.
            List<NormalizedRestriction.DimensionCriteria> criteriaList = command.Restriction?.Value == null ? null : command.Restriction.DimensionSplitCriteria;

            if (criteriaList == null)
            {
                return;
            }

            foreach (NormalizedRestriction.DimensionCriteria criteria in criteriaList)
            {
                // One identifier per dimension criterion. Criteria that share a condition and a
                // dimension map to equal keys, so they land in the same DimensionSelection and are
                // merged.
                var currentSelection = new DimensionSelectionIdentifier(GetRestrictionCondition(criteria.Condition),
                    criteria.Dimension);

                foreach (NormalizedRestriction.EntityCriteria entityCriteria in criteria.EntityCriteria)
                {
                    PropertySelection propertySelection = GetPropertySelectionForRestriction(entityCriteria);
                    // Filters made only of separators, such as ";", produce no values and are
                    // skipped. A single empty filter still yields one empty string and is kept.
                    if (propertySelection.Selections.Count == 0)
                    {
                        continue;
                    }

                    command.QuerySelections.AddPropertySelection(currentSelection, propertySelection);
                }
            }
        }

        private PropertySelection GetPropertySelectionForRestriction(NormalizedRestriction.EntityCriteria entityCriteria)
        {
            var handler = new ConvertEntityCriteriaToPropertySelection();

            return handler.Handle(new ConvertEntityCriteriaToPropertySelectionQuery()
            {
                EntityCriteria = entityCriteria
            });
        }

        private RestrictionCondition GetRestrictionCondition(string value)
        {
            // The TryParse result is ignored, so an unparseable or null value gives
            // default(RestrictionCondition), the enum's zero value.
            Enum.TryParse(value, out RestrictionCondition condition);

            return condition;
        }
    }
}
