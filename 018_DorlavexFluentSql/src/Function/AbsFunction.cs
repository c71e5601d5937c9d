/*
 * Renders ABS over one wrapped expression, using MathematicalFunction for the call text and its
 * child.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class AbsFunction : MathematicalFunction
    {
        internal AbsFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "ABS";
    }
}
