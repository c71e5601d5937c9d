/*
 * Renders SPACE from a count expression, stored through the StringFunction base as its string
 * expression.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class SpaceFunction : StringFunction
    {
        internal SpaceFunction(SQLExpression spaces)
            : base(spaces)
        {
        }

        public override string SQL => $"SPACE({_stringExpression.SQL})";
    }
}
