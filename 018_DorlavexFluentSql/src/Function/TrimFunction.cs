/*
 * Renders TRIM around the single string expression held by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class TrimFunction : StringFunction
    {
        internal TrimFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"TRIM({_stringExpression.SQL})";
    }
}
