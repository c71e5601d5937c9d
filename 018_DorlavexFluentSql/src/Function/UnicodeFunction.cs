/*
 * Renders UNICODE around the one string expression that the StringFunction base stores.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class UnicodeFunction : StringFunction
    {
        internal UnicodeFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"UNICODE({_stringExpression.SQL})";
    }
}
