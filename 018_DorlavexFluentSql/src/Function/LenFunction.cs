/*
 * Renders LEN around the single string expression held by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class LenFunction : StringFunction
    {
        internal LenFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"LEN({_stringExpression.SQL})";
    }
}
