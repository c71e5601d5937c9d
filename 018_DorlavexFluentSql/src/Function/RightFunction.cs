/*
 * Renders RIGHT from a string expression and a character-count expression, both kept as SQL
 * expressions. It yields them as children in the same order they appear in the call.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class RightFunction : StringFunction
    {
        private readonly SQLExpression _characters;

        internal RightFunction(SQLExpression expression, SQLExpression characters)
            : base(expression)
        {
            _characters = characters;
        }

        public override string SQL => $"RIGHT({_stringExpression.SQL}, {_characters.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _characters;
            }
        }
    }
}
