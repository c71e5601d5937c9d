/*
 * Mirrors the SQLExpression extensions for a string receiver. The string first converts to a
 * bracket-quoted Identifier, so "Price".NullIf(x) tests the column [Price], and an invalid name
 * throws.
 */
using System.Linq;

namespace Dorlavex.FluentSql.Expression
{
    public static class StringExtensions
    {
        public static WhenExpression<CaseExpressionSimple> When(this string expression, SQLExpression testExpression)
        {
            return new WhenExpression<CaseExpressionSimple>(new CaseExpressionSimple((SQLExpression)expression, new System.Collections.Generic.List<WhenClause>()), testExpression);
        }

        public static CoalesceExpression Coalesce(this string expression, params SQLExpression[] expressions)
        {
            // With no further arguments, the result is COALESCE over the identifier alone.
            return new CoalesceExpression(new SQLExpression[] { expression }.Concat(expressions));
        }

        public static NullIfExpression NullIf(this string expression, SQLExpression testExpression)
        {
            return new NullIfExpression(expression, testExpression);
        }
    }
}
