/*
 * Starts a searched CASE: When builds a searched case with no clauses and wraps it, with the first
 * predicate, in a WhenExpression.
 */
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Expression
{
    public static class Case
    {
        public static WhenExpression<CaseExpressionSearched> When(Predicate testExpression)
        {
            return new WhenExpression<CaseExpressionSearched>(new CaseExpressionSearched(new System.Collections.Generic.List<WhenClause>()), testExpression);
        }
    }
}
