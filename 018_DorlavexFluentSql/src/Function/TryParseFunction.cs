/*
 * Renders TRY_PARSE(expression AS type) and adds a USING clause only when a culture string is
 * given; a null culture, the default, omits it.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public class TryParseFunction : ConversionFunction
    {
        private readonly string _culture;

        internal TryParseFunction(SQLExpression expression, IDataType dataType, string culture = null) : base(expression, dataType)
        {
            // Single quotes in the culture are doubled when rendered, so a'b becomes 'a''b'.
            _culture = culture;
        }

        /// <summary>
        /// The culture is appended as a quoted string literal.
        /// </summary>
        public override string SQL => "TRY_PARSE(" + _expression.SQL + " AS " + _dataType.SQL + (_culture == null ? "" : " USING '" + _culture.Replace("'", "''") + "'") + ")";
    }
}
