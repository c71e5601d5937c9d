/*
 * Renders SUBSTRING from a string expression, a start expression and a length expression, all
 * three required. It yields them as children in the same order they appear in the call text.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;

    public class SubstringFunction : StringFunction
    {
        private readonly SQLExpression _start;
        private readonly SQLExpression _length;

        internal SubstringFunction(SQLExpression expression, SQLExpression start, SQLExpression length)
            : base(expression)
        {
            _start = start;
            _length = length;
        }

        public override string SQL => $"SUBSTRING({_stringExpression.SQL}, {_start.SQL}, {_length.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _start;
                yield return _length;
            }
        }
    }
}
