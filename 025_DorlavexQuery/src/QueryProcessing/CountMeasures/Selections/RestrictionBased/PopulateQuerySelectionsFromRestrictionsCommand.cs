/*
 * Holds the target QuerySelections and the normalized restriction whose dimension split criteria
 * are copied into it.
 */
using Dorlavex.SharedModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.RestrictionBased
{
    internal class PopulateQuerySelectionsFromRestrictionsCommand
    {
        public QuerySelections QuerySelections { get; set; }

        public NormalizedRestriction Restriction { get; set; }
    }
}
