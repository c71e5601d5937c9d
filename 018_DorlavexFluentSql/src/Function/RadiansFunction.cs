/*
 * Names the SQL RADIANS function over one expression via MathematicalFunction's FunctionName hook,
 * with no extra arguments.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class RadiansFunction : MathematicalFunction
    {
        internal RadiansFunction(SQLExpression expression) : base(expression)
        { }

        protected override string FunctionName => "RADIANS";
    }
}
