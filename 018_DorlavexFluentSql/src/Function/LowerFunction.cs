/*
 * Renders LOWER around the one string expression that the StringFunction base stores.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class LowerFunction : StringFunction
    {
        internal LowerFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"LOWER({_stringExpression.SQL})";
    }
}
