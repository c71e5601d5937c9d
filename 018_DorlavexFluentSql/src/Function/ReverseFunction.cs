/*
 * Renders REVERSE around the one string expression that the StringFunction base stores.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class ReverseFunction : StringFunction
    {
        internal ReverseFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"REVERSE({_stringExpression.SQL})";
    }
}
