/*
 * Renders NCHAR from a character-code expression, which is stored through the StringFunction base
 * as its string expression.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class NCharFunction : StringFunction
    {
        internal NCharFunction(SQLExpression characterCode)
            : base(characterCode)
        {
        }

        public override string SQL => $"NCHAR({_stringExpression.SQL})";
    }
}
