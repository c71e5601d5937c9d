/*
 * Renders SOUNDEX around the single string expression held by the StringFunction base.
 */
namespace Dorlavex.FluentSql.Function
{
    using Dorlavex.FluentSql.Expression;

    public class SoundexFunction : StringFunction
    {
        internal SoundexFunction(SQLExpression expression)
            : base(expression)
        {
        }

        public override string SQL => $"SOUNDEX({_stringExpression.SQL})";
    }
}
