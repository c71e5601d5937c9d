/*
 * Renders DAY over a date expression; the only child is the date, inherited from
 * DateExpressionFunction.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class DayFunction : DateExpressionFunction
    {
        internal DayFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"DAY({_dateExpression.SQL})";
    }
}
