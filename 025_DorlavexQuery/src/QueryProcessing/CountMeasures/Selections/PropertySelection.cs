/*
 * Holds a mutable set of chosen values for one property, flagged as negated or not.
 */
using System.Collections.Generic;
using Shared.Extensions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    internal class PropertySelection
    {
        public bool IsNot { get; set; }

        public string PropertyName { get; set; }

        public ISet<string> Selections { get; } = new HashSet<string>();

        public override bool Equals(object obj)
        {
            var other = obj as PropertySelection;

            // Equality ignores Selections, so two selections on the same property with the same
            // negation match even when their values differ. DimensionSelection relies on this to
            // find them and merge them. Selections can change while the object sits in a HashSet,
            // because the hash ignores them.
            return other != null && PropertyName == other.PropertyName && IsNot == other.IsNot;
        }

        public override int GetHashCode()
        {
            return 487910435 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(PropertyName) + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(IsNot);
        }
    }
}
