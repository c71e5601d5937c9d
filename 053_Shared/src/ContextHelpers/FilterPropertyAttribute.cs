using System;

namespace Shared.ContextHelpers
{
    public enum FilterPropertyGroupType
    {
        And,
        Or
    }

    public enum FilterPropertyMatchType
    {
        Exact,
        Like
    }

    /// <summary>
    /// Defaults give an exact match joined with AND, so a bare [FilterProperty] yields an exact AND
    /// filter.
    /// </summary>
    public sealed class FilterPropertyAttribute : Attribute
    {
        #region Constructors

        public FilterPropertyAttribute(FilterPropertyGroupType groupType = FilterPropertyGroupType.And, FilterPropertyMatchType matchType = FilterPropertyMatchType.Exact)
        {
            GroupType = groupType;
            MatchType = matchType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fields with the same GroupType will be appended with the same AND or OR SQL operator.
        /// </summary>
        public FilterPropertyGroupType GroupType { get; set; }
        /// <summary>
        /// Exact compares for equality; Like selects a pattern match instead.
        /// </summary>
        public FilterPropertyMatchType MatchType { get; set; }

        #endregion
    }
}
