/*
 * Keeps one set of entity IDs for each dimension ID. Adding to a dimension that is already present
 * narrows its set to the intersection, so selections only ever restrict.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    internal class EntitySelections
    {
        IDictionary<int, ISet<int>> CurrentSelectionsByDimension { get; } =
            new Dictionary<int, ISet<int>>();

        public void AddAllSelections(EntitySelections otherEntitySelections)
        {
            foreach (var dimensionSelections in otherEntitySelections.CurrentSelectionsByDimension)
                AddSelectionsForDimension(dimensionSelections.Key, dimensionSelections.Value);
        }

        /// <summary>
        /// A new dimension gets its own HashSet copy, so a later intersection never alters the
        /// caller's set. For example, adding {1,2,3} and then {2,3,4} leaves {2,3}.
        /// </summary>
        public void AddSelectionsForDimension(int dimensionId, ISet<int> selections)
        {
            if (CurrentSelectionsByDimension.ContainsKey(dimensionId))
                CurrentSelectionsByDimension[dimensionId].IntersectWith(selections);
            else
                CurrentSelectionsByDimension[dimensionId] =
                    new HashSet<int>(selections);
        }

        public IEnumerable<int> GetDimensionIds() => CurrentSelectionsByDimension.Keys;

        /// <summary>
        /// Throws KeyNotFoundException for a dimension that was never added; GetDimensionIds lists
        /// the valid keys.
        /// </summary>
        public ISet<int> GetSelectionIds(int dimensionId) => CurrentSelectionsByDimension[dimensionId];
    }
}
