/*
 * Renders RTRIM around the single string expression stored by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class RTrimFunction : StringFunction
    {
        internal RTrimFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"RTRIM({_stringExpression.SQL})";
    }
}
