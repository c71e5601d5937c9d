/*
 * Fixes the evaluator to =, so rendering gives lhs = rhs.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class Equals : BooleanExpression
    {
        internal Equals(IQueryFragment lhs, IQueryFragment rhs)
            : base("=", lhs, rhs)
        { }
    }
}
