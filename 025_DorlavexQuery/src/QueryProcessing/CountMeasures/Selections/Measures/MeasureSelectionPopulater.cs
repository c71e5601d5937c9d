/*
 * Handles standard measure criteria by recording the criterion's condition and value as a measure
 * selection. The selection is keyed by the measure's name and the dimension, and criteria without
 * a data point base are skipped.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBased;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class MeasureSelectionPopulater : IQuerySelectionUser
    {
        public bool IsSelectionTypeSupported(Dorlavex.QueryModels.QueryXml.CriteriaType criteriaType)
            => criteriaType == CriteriaType.Measure;

        public void PopulateSelection(QuerySelections querySelections,
                                      Criteria selection,
                                      string dimension,
                                      RestrictionCondition restrictionCondition)
        {
            if (selection.DataPointBase != null)
            {
                // NotSpecified is used regardless of the restrictionCondition argument. The
                // resolver therefore uses AND for every comparison stored under this key.
                var measureSelectionIdentifier =
                    MeasureSelectionIdentifier
                       .ForMeasure(RestrictionCondition.NotSpecified,
                                   selection.DataPointBase.Measure.Name,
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
