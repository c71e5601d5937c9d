/*
 * Renders whole numbers as unquoted integer literals. Each signed and unsigned integral type in
 * the extension class is widened to long, stored in a single IntegerExpression and formatted with
 * the invariant culture. Literal returns the bare expression for use in conditions or values, and
 * As wraps the same expression with an alias for a select list.
 */
namespace Dorlavex.FluentSql.Expression.Literal
{
    public class IntegerExpression : LiteralExpression
    {
        private readonly long? _value;

        /// <summary>
        /// A long holds every input type's full range without loss; uint's largest value,
        /// 4294967295, still fits.
        /// </summary>
        internal IntegerExpression(long value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                // Integer formatting has no group separators; the invariant culture keeps the
                // sign of a negative value as an ASCII hyphen.
                return _value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    public static class IntegerExtensions
    {
        /// <summary>
        /// The sbyte, short, int and long overloads keep their sign, so (-5).Literal() renders as
        /// -5.
        /// </summary>
        public static SQLExpression Literal(this sbyte value)
        {
            return new IntegerExpression(value);
        }

        /// <summary>
        /// byte, ushort and uint values are never negative and convert implicitly to long, so a
        /// byte 255 renders as 255.
        /// </summary>
        public static SQLExpression Literal(this byte value)
        {
            return new IntegerExpression(value);
        }

        public static SQLExpression Literal(this short value)
        {
            return new IntegerExpression(value);
        }

        public static SQLExpression Literal(this ushort value)
        {
            return new IntegerExpression(value);
        }

        public static SQLExpression Literal(this int value)
        {
            return new IntegerExpression(value);
        }

        public static SQLExpression Literal(this uint value)
        {
            return new IntegerExpression(value);
        }

        public static SQLExpression Literal(this long value)
        {
            return new IntegerExpression(value);
        }

        /// <summary>
        /// Each As overload builds the same literal as its Literal counterpart, then applies the
        /// alias.
        /// </summary>
        public static AliasedExpression As(this sbyte value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this byte value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this short value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this ushort value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this int value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this uint value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }

        public static AliasedExpression As(this long value, Identifier alias)
        {
            return new IntegerExpression(value).As(alias);
        }
    }
}
