/*
 * Gives Criteria a total order for sorting, comparing fields one at a time and stopping at the
 * first difference. Nested Selections are sorted with the same comparer before they are compared
 * pair by pair.
 */
using System;
using System.Linq;
using Criteria = Dorlavex.QueryModels.QueryXml.Criteria;
using System.Collections.Generic;


namespace Dorlavex.Master.CellComments
{
    public class NormaliseSortComparer : IComparer<Criteria>
    {
        public int Compare(Criteria x, Criteria y)
        {
            //seems a litle overkill, but spotted these through the source
            if (x == y)
                return 0;

            // Any null sorts before a non-null value, and two nulls are equal.
            if (y == null)
                return 1;

            if (x == null)
                return -1;

            var dimensionCompare = string.Compare(x.Dimension, y.Dimension, StringComparison.OrdinalIgnoreCase);
            if (dimensionCompare != 0)
                return dimensionCompare;

            var typeCompare = x.Type.CompareTo(y.Type);
            if (typeCompare != 0)
                return typeCompare;

            //entities count should not be greater than 1 but may as well normalise the sort
            var selectionCompare = x.Selections.Count.CompareTo(y.Selections.Count);
            if (selectionCompare != 0)
                return selectionCompare;

            // Both selection lists are sorted first, so their original order does not matter. When
            // no pair differs, FirstOrDefault gives (null, null), and Compare then returns 0
            // through the first check.
            var (x1,y1) = x.Selections
                .OrderBy(c => c, new NormaliseSortComparer())
                .Zip(y.Selections.OrderBy(c => c, new NormaliseSortComparer()), (xx, yy) => (xx, yy))
                .FirstOrDefault(p => Compare(p.Item1, p.Item2) != 0);
            int subCompare = Compare(x1, y1);
            if (subCompare != 0)
                return subCompare;

            // Only the first property's name is compared, ignoring case. A missing property gives
            // null, which sorts first.
            var propertyCompare = string.Compare(x.Properties.FirstOrDefault()?.Name, y.Properties.FirstOrDefault()?.Name, StringComparison.OrdinalIgnoreCase);
            if (propertyCompare != 0)
                return propertyCompare;

            var searchTypeCompare = x.SearchType.CompareTo(y.SearchType);
            if (searchTypeCompare != 0)
                return searchTypeCompare;

            // Search1 and Search2 are compared ordinally, ignoring case, so "ABC" and "abc" are
            // equal.
            var search1Compare = string.Compare(x.Search1, y.Search1, StringComparison.OrdinalIgnoreCase);
            if (search1Compare != 0)
                return search1Compare;

            return string.Compare(x.Search2, y.Search2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
