/*
 * Renders a decimal as an unquoted numeric literal, either standalone through Literal or aliased
 * through As.
 */
using System.Globalization;

namespace Dorlavex.FluentSql.Expression.Literal
{
    public class DecimalExpression : LiteralExpression
    {
        private readonly decimal? _value;

        internal DecimalExpression(decimal value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                // The invariant culture gives a period separator and no grouping, and decimal
                // keeps its scale: 1234.50m renders as 1234.50 and -3m as -3.
                return _value.Value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    public static class DecimalExtensions
    {
        public static SQLExpression Literal(this decimal value)
        {
            return new DecimalExpression(value);
        }

        public static AliasedExpression As(this decimal value, Identifier alias)
        {
            return new DecimalExpression(value).As(alias);
        }
    }
}
