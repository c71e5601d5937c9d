using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Helpers
{
    /// <summary>
    /// A grid filter: either one condition (Column, Type and its values) or a group whose
    /// GroupedFilters are joined by Grouping ("And" or "Or").
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// The condition names a filter's Type may hold.
        /// </summary>
        public static class Types
        {
            public const string All = "All";
            public const string None = "None";
            public new const string Equals = "Equals";
            public const string NotEquals = "NotEquals";
            public const string GreaterThan = "GreaterThan";
            public const string GreaterThanOrEqualTo = "GreaterThanOrEqualTo";
            public const string LessThan = "LessThan";
            public const string LessThanOrEqualTo = "LessThanOrEqualTo";
            public const string Like = "Like";
            public const string Between = "Between";
            public const string In = "In";
        }

        /// <summary>
        /// The values a group's Grouping may hold.
        /// </summary>
        public static class GroupingTypes
        {
            public const string AND = "And";
            public const string OR = "Or";
        }

        public string Column { get; set; }
        public string Type { get; set; }
        public object Value1 { get; set; }

        /// <summary>
        /// The upper bound of a Between filter.
        /// </summary>
        public object Value2 { get; set; }

        /// <summary>
        /// The candidates of an In filter.
        /// </summary>
        public List<object> Values { get; set; }

        public string Grouping { get; set; }
        public List<Filter> GroupedFilters { get; set; }

        private bool IsGroup => GroupedFilters != null;

        /// <summary>
        /// Empties the filter: no column, condition, values or grouped filters.
        /// </summary>
        public void Clear()
        {
            Column = null;
            Type = null;
            Value1 = null;
            Value2 = null;
            Values = null;
            Grouping = null;
            GroupedFilters = null;
        }

        /// <summary>
        /// Runs the action on this filter and then on every grouped filter below it, depth first.
        /// </summary>
        public void DoRecursive(Action<Filter> action)
        {
            action(this);
            if (GroupedFilters == null) return;

            foreach (var groupedFilter in GroupedFilters.ToList())
            {
                groupedFilter?.DoRecursive(action);
            }
        }

        /// <summary>
        /// Simplifies the tree without changing what it matches: null children go, a child group
        /// with this group's Grouping is merged into it, and a group of one filter becomes that
        /// filter. An empty group is left as it is.
        /// </summary>
        public void CollapseGroupedFilters()
        {
            if (!IsGroup) return;

            var collapsed = new List<Filter>();
            foreach (var groupedFilter in GroupedFilters.Where(f => f != null))
            {
                groupedFilter.CollapseGroupedFilters();

                if (groupedFilter.IsGroup && groupedFilter.GroupedFilters.Count > 0 && string.Equals(groupedFilter.Grouping, Grouping, StringComparison.OrdinalIgnoreCase))
                {
                    collapsed.AddRange(groupedFilter.GroupedFilters);
                }
                else
                {
                    collapsed.Add(groupedFilter);
                }
            }

            if (collapsed.Count == 1)
            {
                CopyFrom(collapsed[0]);
                return;
            }

            GroupedFilters = collapsed;
        }

        private void CopyFrom(Filter other)
        {
            Column = other.Column;
            Type = other.Type;
            Value1 = other.Value1;
            Value2 = other.Value2;
            Values = other.Values;
            Grouping = other.Grouping;
            GroupedFilters = other.GroupedFilters;
        }
    }
}
