/*
 * Renders a DateTime as a quoted text literal and lets a DateTime be aliased directly.
 */
using System;
using System.Globalization;

namespace Dorlavex.FluentSql.Expression.Literal
{
    public class DateTimeExpression : LiteralExpression
    {
        private readonly DateTime? _value;

        internal DateTimeExpression(DateTime value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                // The invariant culture fixes the separators and the Gregorian calendar; the
                // pattern uses a 24-hour clock and leaves out fractional seconds and the Kind.
                return "'" + _value.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
        }
    }

    public static class DateTimeExtensions
    {
        public static AliasedExpression As(this DateTime value, Identifier alias)
        {
            return new DateTimeExpression(value).As(alias);
        }
    }
}
