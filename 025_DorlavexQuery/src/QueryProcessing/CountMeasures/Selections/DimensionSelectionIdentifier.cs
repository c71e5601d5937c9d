/*
 * Holds the key that pairs a restriction condition with a dimension name. QuerySelections uses it
 * as a dictionary key, so each pair of condition and dimension owns exactly one
 * DimensionSelection.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    internal class DimensionSelectionIdentifier
    {
        public DimensionSelectionIdentifier(RestrictionCondition condition, string dimensionName)
        {
            Condition = condition;
            DimensionName = dimensionName;
        }

        public RestrictionCondition Condition { get; }

        public string DimensionName { get; }

        public override bool Equals(object obj)
        {
            var identifier = obj as DimensionSelectionIdentifier;
            // Both fields must match, and the names are compared ordinally. The same dimension
            // under And and under Or therefore gives two separate keys.
            return identifier != null &&
                   Condition == identifier.Condition &&
                   DimensionName == identifier.DimensionName;
        }

        public override int GetHashCode()
        {
            return ((unchecked(946673398 * -1521134295) + Condition.GetHashCode()) * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(DimensionName);
        }
    }
}
