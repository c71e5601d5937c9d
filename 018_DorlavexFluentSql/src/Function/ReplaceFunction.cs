/*
 * Renders REPLACE from three expressions: the source held by the StringFunction base, then the
 * pattern to find, then its replacement. It yields them as children in exactly the order they are
 * written into the SQL text.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class ReplaceFunction : StringFunction
    {
        private readonly SQLExpression _pattern;
        private readonly SQLExpression _replacement;

        internal ReplaceFunction(SQLExpression expression, SQLExpression pattern, SQLExpression replacement)
            : base(expression)
        {
            _pattern = pattern;
            _replacement = replacement;
        }

        public override string SQL => $"REPLACE({_stringExpression.SQL}, {_pattern.SQL}, {_replacement.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _pattern;
                yield return _replacement;
            }
        }
    }
}
