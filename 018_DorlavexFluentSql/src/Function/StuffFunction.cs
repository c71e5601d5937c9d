/*
 * Renders STUFF from a string expression, start and length expressions, and a replacement given as
 * a C# string. The constructor turns the replacement into a literal, and all four arguments are
 * yielded as children in the order they are written.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Expression.Literal;

    public class StuffFunction : StringFunction
    {
        private readonly SQLExpression _start;
        private readonly SQLExpression _length;
        private readonly SQLExpression _replacement;

        internal StuffFunction(SQLExpression expression, SQLExpression start, SQLExpression length, string replacement)
            : base(expression)
        {
            _start = start;
            _length = length;
            // Only the replacement is converted here; start and length stay as the caller's
            // expressions.
            _replacement = replacement.Literal();
        }

        /// <summary>
        /// Example: STUFF(x, 2, 3, N'ab').
        /// </summary>
        public override string SQL => $"STUFF({_stringExpression.SQL}, {_start.SQL}, {_length.SQL}, {_replacement.SQL})";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _start;
                yield return _length;
                yield return _replacement;
            }
        }
    }
}
