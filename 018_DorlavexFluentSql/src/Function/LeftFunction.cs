/*
 * Renders LEFT from a string expression and a count expression, taking both as SQL expressions
 * rather than numbers. It yields them as children in the same order they are written.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class LeftFunction : StringFunction
    {
        private readonly SQLExpression _characters;

        internal LeftFunction(SQLExpression expression, SQLExpression characters)
            : base(expression)
        {
            _characters = characters;
        }

        public override string SQL => $"LEFT({_stringExpression.SQL}, {_characters.SQL})";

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
