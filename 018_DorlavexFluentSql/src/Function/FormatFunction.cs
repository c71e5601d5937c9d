/*
 * Renders a FORMAT call whose value is an expression and whose format and optional culture arrive
 * as plain strings. These strings are turned into literal expressions once, in the constructor.
 * The culture argument and its child entry appear only when a culture was given.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Expression.Literal;

    public class FormatFunction : StringFunction
    {
        private readonly SQLExpression _format;
        private readonly SQLExpression _culture;

        internal FormatFunction(SQLExpression expression, string format, string culture = null)
            : base(expression)
        {
            _format = format.Literal();
            // A null culture stays null rather than becoming a literal, and that null is what SQL
            // and Children test to drop the third argument.
            _culture = culture != null ? culture.Literal() : null;
        }

        /// <summary>
        /// Renders FORMAT(x, N'fmt') or FORMAT(x, N'fmt', N'culture').
        /// </summary>
        public override string SQL => $"FORMAT({_stringExpression.SQL}, {_format.SQL}" + (_culture == null ? string.Empty : ", " + _culture.SQL) + ")";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;
                yield return _format;

                if(_culture != null)
                {
                    yield return _culture;
                }
            }
        }
    }
}
