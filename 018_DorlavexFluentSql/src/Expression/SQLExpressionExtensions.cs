/*
 * Extension entry points that start a simple CASE with the receiver as its input, or wrap the
 * receiver in COALESCE or NULLIF.
 */
using System.Linq;

namespace Dorlavex.FluentSql.Expression
{
    public static class SQLExpressionExtensions
    {
        public static WhenExpression<CaseExpressionSimple> When(this SQLExpression expression, SQLExpression testExpression)
        {
            return new WhenExpression<CaseExpressionSimple>(new CaseExpressionSimple(expression, new System.Collections.Generic.List<WhenClause>()), testExpression);
        }
        
        public static CoalesceExpression Coalesce(this SQLExpression expression, params SQLExpression[] expressions)
        {
            // The receiver goes first: a.Coalesce(b, c) renders COALESCE over a, b and c in that
            // order.
            return new CoalesceExpression(new SQLExpression[] { expression }.Concat(expressions));
        }

        public static NullIfExpression NullIf(this SQLExpression expression, SQLExpression testExpression)
        {
            return new NullIfExpression(expression, testExpression);
        }
    }
}
