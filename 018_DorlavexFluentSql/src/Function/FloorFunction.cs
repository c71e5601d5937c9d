/*
 * Renders FLOOR over a single argument expression through the shared MathematicalFunction
 * formatting and child list.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class FloorFunction : MathematicalFunction
    {
        internal FloorFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "FLOOR";
    }
}
