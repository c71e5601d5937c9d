/*
 * Wraps a single SQL expression as one value in a row of a VALUES list, and lets callers pass
 * plain C# values directly. The constructor is internal, so outside code gets instances through
 * the implicit conversions. Each conversion picks a literal expression type that matches the C#
 * type. SQL and Children both forward to the wrapped expression.
 */
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Expression.Literal;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataManipulation
{
    public class RowValueExpression : ISQLElement
    {
        private readonly SQLExpression _innerExpression;

        internal RowValueExpression(SQLExpression innerExpression)
        {
            _innerExpression = innerExpression;
        }

        public string SQL => _innerExpression.SQL;

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _innerExpression;
            }
        }

        public static implicit operator RowValueExpression(bool value) => new RowValueExpression(new BooleanExpression(value));

        /// <summary>
        /// The signed and unsigned integer types up to long all become IntegerExpression. Decimal
        /// keeps its own literal type, while float and double share FloatingPointExpression.
        /// </summary>
        public static implicit operator RowValueExpression(sbyte value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(byte value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(short value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(ushort value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(int value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(uint value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(long value) => new RowValueExpression(new IntegerExpression(value));

        public static implicit operator RowValueExpression(decimal value) => new RowValueExpression(new DecimalExpression(value));

        public static implicit operator RowValueExpression(float value) => new RowValueExpression(new FloatingPointExpression(value));

        public static implicit operator RowValueExpression(double value) => new RowValueExpression(new FloatingPointExpression(value));

        public static implicit operator RowValueExpression(string value) => new RowValueExpression(new StringExpression(value));

        /// <summary>
        /// A char becomes a one-character string literal, so 'x' renders the same as a
        /// StringExpression built from "x".
        /// </summary>
        public static implicit operator RowValueExpression(char value) => new RowValueExpression(new StringExpression(value.ToString()));

        public static implicit operator RowValueExpression(System.DateTime value) => new RowValueExpression(new DateTimeExpression(value));

        public static implicit operator RowValueExpression(System.Guid value) => new RowValueExpression(new UniqueIdentifierExpression(value));

        /// <summary>
        /// Lets any existing expression, not only a literal, be used as a row value without another
        /// literal wrapper.
        /// </summary>
        public static implicit operator RowValueExpression(SQLExpression value) => new RowValueExpression(value);
    }
}
