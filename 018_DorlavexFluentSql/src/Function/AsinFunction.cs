/*
 * Renders ASIN over a single argument expression; the name, parentheses and child list come from
 * MathematicalFunction.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class AsinFunction : MathematicalFunction
    {
        internal AsinFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "ASIN";
    }
}
