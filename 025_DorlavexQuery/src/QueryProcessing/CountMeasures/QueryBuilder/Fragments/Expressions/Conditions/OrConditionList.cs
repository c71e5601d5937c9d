/*
 * A FragmentCollection that puts the word or between its fragments instead of a comma.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    using Collections;

    internal class OrConditionList : FragmentCollection
    {
        #region Constructors and destructor
        /// <summary>
        /// Passed as the delimiter by both constructors, so every instance joins its conditions
        /// with or.
        /// </summary>
        private const string DELIMITER = "or";

        internal OrConditionList()
            : base(DELIMITER)
        {
        }

        internal OrConditionList(IEnumerable<IQueryFragment> fragments)
            : base(fragments, DELIMITER)
        {
        }

        #endregion
        
    }
}
