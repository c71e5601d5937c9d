/*
 * Wraps the single normalized entity criterion that the converter turns into a PropertySelection.
 */
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased
{
    internal class ConvertEntityCriteriaToPropertySelectionQuery : IQuery<PropertySelection>
    {
        public NormalizedRestriction.EntityCriteria EntityCriteria { get; set; }
    }
}
