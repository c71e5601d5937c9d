/*
 * Renders ISDATE over one expression; the only child is that expression, inherited from
 * DateExpressionFunction.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{

    public class IsDateFunction : DateExpressionFunction
    {
        internal IsDateFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"ISDATE({_dateExpression.SQL})";
    }
}
