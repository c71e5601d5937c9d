/*
 * A boolean expression that compares two fragments with the != operator.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class NotEquals : BooleanExpression
    {
        internal NotEquals(IQueryFragment lhs, IQueryFragment rhs)
            : base("!=", lhs, rhs)
        {
        }
    }
}
