/*
 * Renders float and double values as unquoted numeric literals that can be aliased directly.
 */
using System.Globalization;

namespace Dorlavex.FluentSql.Expression.Literal
{
    public class FloatingPointExpression : LiteralExpression
    {
        private readonly double? _value;

        internal FloatingPointExpression(double value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                // The invariant culture gives a period separator: 2.5 renders as 2.5, while very
                // large values use exponent form, so 1e20 renders as 1E+20.
                return _value.Value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    public static class FloatingPointExtensions
    {
        /// <summary>
        /// The float is widened to double first, so 0.1f renders with the extra digits of its
        /// binary value, not as 0.1.
        /// </summary>
        public static AliasedExpression As(this float value, Identifier alias)
        {
            return new FloatingPointExpression(value).As(alias);
        }

        public static AliasedExpression As(this double value, Identifier alias)
        {
            return new FloatingPointExpression(value).As(alias);
        }
    }
}
