using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    /// <summary>
    /// Collects the property selections for one dimension under a single and/or condition, merging
    /// repeated properties by the rules in AddPropertySelection.
    /// </summary>
    internal class DimensionSelection
    {
        public DimensionSelection(DimensionSelectionIdentifier identifier)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// Builds its own identifier, so two instances made from the same condition and dimension
        /// name compare equal.
        /// </summary>
        public DimensionSelection(RestrictionCondition condition, string dimensionName)
        {
            Identifier = new DimensionSelectionIdentifier(condition, dimensionName);
        }

        public RestrictionCondition Condition
        {
            get
            {
                return Identifier.Condition;
            }
        }

        /// <summary>
        /// This returns the live set, not a copy, so merges made later through AddPropertySelection
        /// show up for anyone still holding it.
        /// </summary>
        public IEnumerable<PropertySelection> CurrentPropertySelections
        {
            get
            {
                return PropertySelections;
            }
        }

        public string DimensionName
        {
            get
            {
                return Identifier.DimensionName;
            }
        }

        private DimensionSelectionIdentifier Identifier { get; }

        /// <summary>
        /// PropertySelection equality is by property name and IsNot only, so this set holds at most
        /// one entry per property and negation, and their value sets get merged.
        /// </summary>
        private HashSet<PropertySelection> PropertySelections { get; } = new HashSet<PropertySelection>();

        public void AddPropertySelection(PropertySelection selection)
        {
            //There are a couple of cases to cope with here

            //------Case 1: We don't know about this selection so just add it and move on---------
            if (!PropertySelections.Contains(selection))
            {
                PropertySelections.Add(selection);
                return;
            }

            // The existing entry is mutated in place rather than replaced, because hash and
            // equality ignore Selections, so the set stays consistent.
            PropertySelection matchingSelection = PropertySelections.First(existingSelection => existingSelection.Equals(selection));

            //From this point on we know an existing selection exists that matches this one from a property and
            //"not" standpoint, so we need to figure out how to merge them together.

            //------Case 2: Everything is just an "and" of selections, and this selection is a not
            //        DimensionA.PropertyOne.NOT!(A)
            //        NOT!(B)
            //--> Remember, we're here because Condition == RestrictionCondition.And, so this is an "AND" of every unique selection in the criteria
            //    How to combine: {A,B}
            if (Identifier.Condition == RestrictionCondition.And && matchingSelection.IsNot)
            {
                matchingSelection.Selections.UnionWith(selection.Selections);
                return;
            }

            //------Case 3: Everything is just an "and" of selections, Non-Notted
            //        DimensionA.PropertyOne.TRUE!(A)
            //        DimensionA.PropertyOne.TRUE!(B)
            //--> Remember, we're here because Condition == RestrictionCondition.And, so this is an "AND" of every unique selection in the criteria
            //    How to combine: {}  --> We're ANDing one thing and another thing, is it possible for one thing to both have Selections A and B at the same time? NO, no it is not.
            if (Identifier.Condition == RestrictionCondition.And)
            {
                // Example: an existing {A,B} and a new {B,C} leave {B}. An empty result means no
                // entity can match the "and".
                matchingSelection.Selections.IntersectWith(selection.Selections);
                return;
            }

            //------Case 4: Everything else is "or" of some kind, look at the notted property as an individual boolean when figuring out whether it should get ored with whatever
            //        DimensionA.PropertyOne.FALSE!(A)
            //        DimensionA.PropertyOne.TRUE!(B)
            //--> True of false here counts as one boolean so there's going to be two results, one group where A is true and one where B is true

            //Two notted selections under "or": NOT!(A) or NOT!(B) is NOT!(A and B), so only shared values stay excluded
            if (matchingSelection.IsNot)
            {
                matchingSelection.Selections.IntersectWith(selection.Selections);
                return;
            }

            //From this point on everything in here is "or"
            //so we're just going to put A and B into the same set and it'll apply to everything at once

            matchingSelection.Selections.UnionWith(selection.Selections);
        }

        /// <summary>
        /// Equality depends only on the identifier, not on the property selections held.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DimensionSelection;
            return other != null &&
                   EqualityComparer<DimensionSelectionIdentifier>.Default.Equals(Identifier, other.Identifier);
        }

        public override int GetHashCode()
        {
            return 1186239758 + EqualityComparer<DimensionSelectionIdentifier>.Default.GetHashCode(Identifier);
        }
    }
}
