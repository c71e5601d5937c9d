/*
 * A fragment collection whose delimiter is and. The collector puts the delimiter, padded by
 * spaces, only between neighbouring items, so conditions a, b, c render as a and b and c, and a
 * single condition renders alone.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class AndConditionList : FragmentCollection
    {
        private const string DELIMITER = "and";

        internal AndConditionList()
            : base(DELIMITER)
        { }

        internal AndConditionList(IEnumerable<IQueryFragment> fragments)
            : base(fragments, DELIMITER)
        { }

        internal AndConditionList(params IQueryFragment[] fragments)
            : base(fragments, DELIMITER)
        { }
    }
}
