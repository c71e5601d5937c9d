/*
 * Renders LTRIM around the single string expression stored by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class LTrimFunction : StringFunction
    {
        internal LTrimFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"LTRIM({_stringExpression.SQL})";
    }
}
