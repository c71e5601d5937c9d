/*
 * Builds a not in condition whose right side is an integer list, a start-to-end number range, a
 * string list or a bracketed parameter name.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class NotIn : BooleanExpression
    {
        private const string Keyword = "not in";

        internal NotIn(IQueryFragment lhs, IEnumerable<int> rhs)
            : base(Keyword, lhs, new MultipleValues(rhs))
        {
        }

        /// <summary>
        /// The range is expanded into its individual numbers before they are joined into the value
        /// list.
        /// </summary>
        internal NotIn(IQueryFragment lhs, int start, int end)
            : base(Keyword, lhs, new MultipleValues(ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(start, end)))
        {
        }

        internal NotIn(IQueryFragment lhs, IEnumerable<string> rhs)
            : base(Keyword, lhs, new MultipleValues(rhs))
        {
        }

        /// <summary>
        /// The parameter name is placed in brackets as raw text, with no quoting.
        /// </summary>
        internal NotIn(IQueryFragment lhs, string parameterName)
            : base(Keyword, lhs, new BracketedExpression(new StringContent(parameterName)))
        {
        }
    }
}
