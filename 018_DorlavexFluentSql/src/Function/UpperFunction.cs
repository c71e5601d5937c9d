/*
 * Renders UPPER around the single string expression stored by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class UpperFunction : StringFunction
    {
        internal UpperFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"UPPER({_stringExpression.SQL})";
    }
}
