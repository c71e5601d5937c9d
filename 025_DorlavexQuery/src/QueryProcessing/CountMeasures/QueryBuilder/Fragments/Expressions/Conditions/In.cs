/*
 * Builds lhs in (...) conditions from an integer list, a string list, an integer range or a
 * parameter name, each passed to the shared base with the in evaluator.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class In : BooleanExpression
    {
        internal In(IQueryFragment lhs, IEnumerable<int> rhs)
            : base("in", lhs, new MultipleValues(rhs))
        { }

        internal In(IQueryFragment lhs, int start, int end)
            : base("in", lhs, new MultipleValues(ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(start, end)))
        { }

        internal In(IQueryFragment lhs, IEnumerable<string> rhs)
            : base("in", lhs, new MultipleValues(rhs))
        { }

        internal In(IQueryFragment lhs, string parameterName)
            : base("in", lhs, new BracketedExpression(new StringContent(parameterName)))
        { }
    }
}
