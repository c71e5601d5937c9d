/*
 * Renders COT over one argument expression, reusing the shared MathematicalFunction call
 * formatting and child list.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class CotFunction : MathematicalFunction
    {
        internal CotFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "COT";
    }
}
