/*
 * Holds one to three summary dimensions with distinct IDs, built only through the Create
 * overloads, which validate the dimensions before construction. It derives parent IDs for view
 * naming and for the three-parent check, caching them lazily. The cache stays valid because the
 * backing list is filled once in the constructor and never changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    internal class SummaryDimensions : IEnumerable<Dimension>, ISummaryDimensions
    {
        private SummaryDimensions(params Dimension[] dimensions)
        {
            BackingCollection.AddRange(dimensions);
        }

        private List<Dimension> BackingCollection { get; } = new List<Dimension>();
        private IEnumerable<int> _orderedParentIDs;
        private IEnumerable<int> _orderedParentIDsOfChildrenOnly;
        /// <summary>
        /// True only when there are three distinct parents, which needs three dimensions whose
        /// parents differ.
        /// </summary>
        public bool HasMaxNumberOfUniqueParents => NumUniqueParents == 3;

        public IEnumerable<int> OrderedParentIDs
        {
            get
            {
                if (_orderedParentIDs == null)
                {
                    // A group dimension contributes its ParentID and a top-level one its own ID,
                    // so top-level 4, group 10 under 4 and group 12 under 6 give {4, 6}.
                    var lookup = BackingCollection.ToLookup(d => d.IsGroup);
                    _orderedParentIDs =
                        lookup[true].Select(childDimension => childDimension.ParentID)
                            .Union(lookup[false].Select(topLevelDimension => topLevelDimension.ID))
                            .Distinct()
                            .OrderBy(id => id)
                            .ToList();
                }

                return _orderedParentIDs;
            }
        }

        public IEnumerable<int> OrderedParentIDsOfChildrenOnly
        {
            get
            {
                if (_orderedParentIDsOfChildrenOnly == null)
                {
                    // Ignores top-level dimensions, so the same example still gives {4, 6}, but
                    // with group 10 removed it gives {6}.
                    _orderedParentIDsOfChildrenOnly = BackingCollection
                        .Where(dimension => dimension.IsGroup)
                        .Select(child => child.ParentID)
                        .Distinct()
                        .OrderBy(id => id)
                        .ToList();
                }

                return _orderedParentIDsOfChildrenOnly;
            }
        }

        private int NumUniqueParents => OrderedParentIDs.Count();

        public static SummaryDimensions Create(Dimension dimension1)
        {
            ValidateDimensions(dimension1);
            return new SummaryDimensions(dimension1);
        }

        public static SummaryDimensions Create(Dimension dimension1, Dimension dimension2)
        {
            ValidateDimensions(dimension1, dimension2);
            return new SummaryDimensions(dimension1, dimension2);
        }

        public static SummaryDimensions Create(Dimension dimension1, Dimension dimension2, Dimension dimension3)
        {
            ValidateDimensions(dimension1, dimension2, dimension3);
            return new SummaryDimensions(dimension1, dimension2, dimension3);
        }

        public string ToConcatenatedIDs()
        {
            // Uses the dimensions' own IDs, not their parents, sorted ascending, so 10, 4 and 12
            // give 4_10_12.
            return BackingCollection.OrderBy(dim => dim.ID).Select(dim => dim.ID.ToString()).Join("_");
        }

        public IEnumerator<Dimension> GetEnumerator()
        {
            return BackingCollection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static void ValidateDimensions(params Dimension[] dimensions)
        {
            // Duplicates are judged by ID, so two dimensions with ID 5 leave one distinct value
            // for two items and throw. A null dimension fails here with a NullReferenceException.
            if (dimensions.Select(d => d.ID).Distinct().Count() < dimensions.Length)
                throw new ArgumentException("Supplied dimensions are not unique.");
        }
    }
}
