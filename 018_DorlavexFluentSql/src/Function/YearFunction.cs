/*
 * Renders YEAR over a date expression; the only child is the date, inherited from
 * DateExpressionFunction.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class YearFunction : DateExpressionFunction
    {
        internal YearFunction(SQLExpression expression)
            : base(expression)
        {
        }
        public override string SQL => $"YEAR({_dateExpression.SQL})";
    }
}
