/*
 * Renders MONTH over a date expression; the only child is the date, inherited from
 * DateExpressionFunction.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class MonthFunction : DateExpressionFunction
    {
        internal MonthFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"MONTH({_dateExpression.SQL})";
    }
}
