/*
 * Renders EXP over a single argument expression through the shared MathematicalFunction formatting
 * and child list.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class ExpFunction : MathematicalFunction
    {
        internal ExpFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "EXP";
    }
}
