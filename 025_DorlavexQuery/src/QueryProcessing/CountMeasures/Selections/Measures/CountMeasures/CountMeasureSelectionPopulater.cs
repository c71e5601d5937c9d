/*
 * Handles count-measure criteria by recording a measure selection, holding the criterion's
 * condition and value. It is keyed by the count measure's name and the dimension. Criteria without
 * a data point base are skipped.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures.CountMeasures
{
    internal class CountMeasureSelectionPopulater : IQuerySelectionUser
    {
        public bool IsSelectionTypeSupported(CriteriaType criteriaType)
            => criteriaType == CriteriaType.CountMeasure;

        public void PopulateSelection(QuerySelections querySelections,
                                      Criteria selection,
                                      string dimension,
                                      RestrictionCondition restrictionCondition)
        {
            if (selection.DataPointBase != null)
            {
                // NotSpecified is always used instead of the restrictionCondition argument. The
                // resolver therefore combines every comparison stored under this key with AND.
                var measureSelectionIdentifier =
                    MeasureSelectionIdentifier.ForCountMeasure(RestrictionCondition.NotSpecified,
                                                               selection.DataPointBase.CountMeasure.Name,
                                                               dimension);
                // The resolver later parses this value as a decimal, so a non-numeric value fails
                // when the SQL is built.
                var measureSelection = new MeasureSelection(selection.Condition,
                                                            selection.Value);
                querySelections.AddMeasureSelection(measureSelectionIdentifier,
                                                    measureSelection);
            }
        }
    }
}
