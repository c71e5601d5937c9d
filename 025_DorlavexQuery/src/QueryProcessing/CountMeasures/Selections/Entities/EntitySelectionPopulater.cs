/*
 * Handles code-list criteria by turning each criterion's linked entities into a selection on the
 * Code property. The selection is keyed by the dimension and restriction condition passed in. A
 * NotEqualTo condition marks the selection as negated, and any other condition leaves it positive.
 */
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    internal class EntitySelectionPopulater : IQuerySelectionUser
    {
        public bool IsSelectionTypeSupported(Dorlavex.QueryModels.QueryXml.CriteriaType criteriaType)
            => criteriaType == CriteriaType.CodeList;

        public void PopulateSelection(QuerySelections querySelections,
                                      Criteria selection,
                                      string selectionDimension,
                                      RestrictionCondition restrictionCondition)
        {
            var isNot = selection.Condition == Dorlavex.QueryModels.QueryXml.Condition.NotEqualTo;
            var propertySelection = new PropertySelection
            {
                IsNot = isNot,
                PropertyName = "Code"
            };

            // Quotes are doubled once, where MultipleValues writes the values as SQL literals.
            propertySelection.Selections.UnionWith(selection.Entities.Select(entity => entity.Link));
            // A criterion with no entities records nothing, so an empty code list places no
            // restriction on the dimension.
            if (propertySelection.Selections.Count > 0)
            {
                querySelections.AddPropertySelection(new DimensionSelectionIdentifier(restrictionCondition, selectionDimension),
                                                     propertySelection);
            }
        }
    }
}
