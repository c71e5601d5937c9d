/*
 * Renders COS over one argument expression, reusing the shared MathematicalFunction call
 * formatting and child list.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class CosFunction : MathematicalFunction
    {
        internal CosFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "COS";
    }
}
