using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Renders DEGREES, which converts radians to degrees.
    /// </summary>
    public class DegreesFunction : MathematicalFunction
    {
        internal DegreesFunction(SQLExpression expression)
            : base(expression)
        {
        }

        protected override string FunctionName => "DEGREES";
    }
}
