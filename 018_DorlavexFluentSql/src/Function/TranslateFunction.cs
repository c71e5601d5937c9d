/*
 * Renders TRANSLATE with a source expression and two C# strings: the characters to replace and
 * their replacements. Each string is turned into a literal once, in the constructor, and all three
 * arguments are yielded as children in the order they appear in the SQL.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Expression.Literal;

    public class TranslateFunction : StringFunction
    {
        private readonly SQLExpression _characters;
        private readonly SQLExpression _translations;

        internal TranslateFunction(SQLExpression expression, string characters, string translations)
            : base(expression)
        {
            _characters = characters.Literal();
            _translations = translations.Literal();
        }

        public override string SQL => $"TRANSLATE({_stringExpression.SQL}, {_characters.SQL}, {_translations.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _characters;
                yield return _translations;
            }
        }
    }
}
