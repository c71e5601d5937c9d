/*
 * Renders CEILING over one argument expression, reusing the shared MathematicalFunction call
 * formatting and child list.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class CeilingFunction : MathematicalFunction
    {
        internal CeilingFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "CEILING";
    }
}
