/*
 * Extension methods that turn a string into a column definition by pairing it with a SQL data
 * type, so a column list can be written as "Id".Int(), "Name".NVarChar(50) and passed straight to
 * Table.Create. Each method builds the data type through a DataType factory and hands the name and
 * type to a Create method, returning that method's result unchanged, so a failure reaches the
 * caller as an IResult. Decimal and Numeric go through ColumnDefinitionDecimal, the four integer
 * types through ColumnDefinitionInteger, and all others through plain ColumnDefinition.
 */
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.DataDefinition
{
    public static class StringExtensions
    {
        /// <summary>
        /// General entry point for any DataType value, including ones that have no dedicated helper
        /// below.
        /// </summary>
        public static IResult<ColumnDefinition, Error> OfType( this string identifier, DataType dataType)
            => ColumnDefinition.Create( identifier, dataType );

        /// <summary>
        /// The length is passed on to DataType.Binary as given; no range check is made here.
        /// </summary>
        public static IResult<ColumnDefinition, Error> Binary( this string identifier, int length)
            => ColumnDefinition.Create( identifier, DataType.Binary(length) );

        public static IResult<ColumnDefinition, Error> VarBinary( this string identifier, int length )
            => ColumnDefinition.Create( identifier, DataType.VarBinary(length) );

        /// <summary>
        /// The Max variants take no length and use the fixed DataType.VarBinaryMax value instead of
        /// a sized type.
        /// </summary>
        public static IResult<ColumnDefinition, Error> VarBinaryMax ( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.VarBinaryMax );

        public static IResult<ColumnDefinition, Error> Char( this string identifier, int length)
            => ColumnDefinition.Create( identifier, DataType.Char(length) );

        public static IResult<ColumnDefinition, Error> VarChar( this string identifier, int length )
            => ColumnDefinition.Create( identifier, DataType.VarChar(length) );

        public static IResult<ColumnDefinition, Error> VarCharMax ( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.VarCharMax );

        public static IResult<ColumnDefinition, Error> NChar( this string identifier, int length)
            => ColumnDefinition.Create( identifier, DataType.NChar(length) );

        public static IResult<ColumnDefinition, Error> NVarChar( this string identifier, int length )
            => ColumnDefinition.Create( identifier, DataType.NVarChar(length) );

        public static IResult<ColumnDefinition, Error> NVarCharMax ( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.NVarCharMax );

        public static IResult<ColumnDefinition, Error> Date( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.Date );

        public static IResult<ColumnDefinition, Error> DateTime( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.DateTime );

        /// <summary>
        /// This overload passes Maybe&lt;int&gt;.None, so the type is built without an explicit
        /// precision; the overload below supplies one.
        /// </summary>
        public static IResult<ColumnDefinition, Error> DateTime2( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.DateTime2( Maybe<int>.None ) );

        public static IResult<ColumnDefinition, Error> DateTime2( this string identifier, int precision)
            => ColumnDefinition.Create( identifier, DataType.DateTime2(precision) );

        /// <summary>
        /// As with DateTime2, the parameterless form sends Maybe&lt;int&gt;.None and the int
        /// overload sends the given precision.
        /// </summary>
        public static IResult<ColumnDefinition, Error> DateTimeOffset( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.DateTimeOffset( Maybe<int>.None ) );

        public static IResult<ColumnDefinition, Error> DateTimeOffset( this string identifier, int precision)
            => ColumnDefinition.Create( identifier, DataType.DateTimeOffset(precision) );

        public static IResult<ColumnDefinition, Error> SmallDateTime( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.SmallDateTime );

        /// <summary>
        /// Same None-or-value pattern for precision as DateTime2 and DateTimeOffset.
        /// </summary>
        public static IResult<ColumnDefinition, Error> Time( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.Time( Maybe<int>.None ) );

        public static IResult<ColumnDefinition, Error> Time(this string identifier, int precision)
            => ColumnDefinition.Create( identifier, DataType.Time(precision) );

        public static IResult<ColumnDefinition, Error> Bit( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.Bit );

        /// <summary>
        /// Decimal and Numeric have three overloads: no arguments sends None for both precision and
        /// scale, one argument sets only precision, two set both; the result type is
        /// ColumnDefinitionDecimal rather than ColumnDefinition.
        /// </summary>
        public static IResult<ColumnDefinitionDecimal, Error> Decimal( this string identifier )
            => ColumnDefinitionDecimal.Create( identifier, DataType.Decimal(Maybe<int>.None, Maybe<int>.None) );

        public static IResult<ColumnDefinitionDecimal, Error> Decimal( this string identifier, int precision)
            => ColumnDefinitionDecimal.Create( identifier, DataType.Decimal(precision, Maybe<int>.None) );

        public static IResult<ColumnDefinitionDecimal, Error> Decimal( this string identifier, int precision, int scale)
            => ColumnDefinitionDecimal.Create( identifier, DataType.Decimal(precision, scale) );

        public static IResult<ColumnDefinitionDecimal, Error> Numeric( this string identifier )
            => ColumnDefinitionDecimal.Create( identifier, DataType.Numeric(Maybe<int>.None, Maybe<int>.None) );

        public static IResult<ColumnDefinitionDecimal, Error> Numeric( this string identifier, int precision)
            => ColumnDefinitionDecimal.Create( identifier, DataType.Numeric(precision, Maybe<int>.None) );

        public static IResult<ColumnDefinitionDecimal, Error> Numeric( this string identifier, int precision, int scale)
            => ColumnDefinitionDecimal.Create( identifier, DataType.Numeric(precision, scale) );

        /// <summary>
        /// Float and Real follow the same pattern with a single optional length: None here, the
        /// given int in the overload below.
        /// </summary>
        public static IResult<ColumnDefinition, Error> Float( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.Float(Maybe<int>.None) );

        public static IResult<ColumnDefinition, Error> Float(this string identifier, int length)
            => ColumnDefinition.Create( identifier, DataType.Float(length) );

        public static IResult<ColumnDefinition, Error> Real( this string identifier )
            => ColumnDefinition.Create( identifier, DataType.Real(Maybe<int>.None) );

        public static IResult<ColumnDefinition, Error> Real(this string identifier, int length)
            => ColumnDefinition.Create( identifier, DataType.Real(length) );

        /// <summary>
        /// The integer types return ColumnDefinitionInteger, a separate result type from the other
        /// columns.
        /// </summary>
        public static IResult<ColumnDefinitionInteger, Error> TinyInt( this string identifier)
            => ColumnDefinitionInteger.Create( identifier, DataType.TinyInt );

        public static IResult<ColumnDefinitionInteger, Error> SmallInt( this string identifier)
            => ColumnDefinitionInteger.Create( identifier, DataType.SmallInt );

        public static IResult<ColumnDefinitionInteger, Error> Int( this string identifier)
            => ColumnDefinitionInteger.Create( identifier, DataType.Int );

        public static IResult<ColumnDefinitionInteger, Error> BigInt( this string identifier)
            => ColumnDefinitionInteger.Create( identifier, DataType.BigInt );

        /// <summary>
        /// Money types take no size and use plain ColumnDefinition.
        /// </summary>
        public static IResult<ColumnDefinition, Error> SmallMoney( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.SmallMoney );

        public static IResult<ColumnDefinition, Error> Money( this string identifier)
            => ColumnDefinition.Create( identifier, DataType.Money );
    }
}
