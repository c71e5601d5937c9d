/*
 * Lets a column definition be started from an Identifier by naming its SQL type as a method, as in
 * name.VarChar(50). Each method builds a DataType through the matching DataType factory and passes
 * it, with the identifier, to a Create method, returning that IResult unchanged. The methods do no
 * checking of their own, so lengths, precisions and scales reach DataType exactly as given. Three
 * result types are used: ColumnDefinitionDecimal for Decimal and Numeric, ColumnDefinitionInteger
 * for TinyInt through BigInt, and ColumnDefinition for the rest.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;

namespace Dorlavex.FluentSql.DataDefinition
{
	public static class IdentifierExtensions
	{
		/// <summary>
		/// General form for a DataType the caller has already built; the typed methods below are
		/// shorthands for this same Create call, except those that need the decimal or integer
		/// column types.
		/// </summary>
		public static IResult<ColumnDefinition, Error> OfType(this Identifier identifier, DataType dataType) =>
			ColumnDefinition.Create(identifier, dataType);

		/// <summary>
		/// Fixed and variable length types take the length as given, so Binary(16) passes 16
		/// straight to DataType.Binary; any range check is left to DataType or
		/// ColumnDefinition.Create.
		/// </summary>
		public static IResult<ColumnDefinition, Error> Binary(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.Binary(length));

		public static IResult<ColumnDefinition, Error> VarBinary(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.VarBinary(length));

		/// <summary>
		/// The Max variants use a fixed DataType member and take no length, so there is no length
		/// for them to reject.
		/// </summary>
		public static IResult<ColumnDefinition, Error> VarBinaryMax(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.VarBinaryMax);

		public static IResult<ColumnDefinition, Error> Char(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.Char(length));

		public static IResult<ColumnDefinition, Error> VarChar(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.VarChar(length));

		public static IResult<ColumnDefinition, Error> VarCharMax(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.VarCharMax);

		public static IResult<ColumnDefinition, Error> NChar(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.NChar(length));

		public static IResult<ColumnDefinition, Error> NVarChar(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.NVarChar(length));

		public static IResult<ColumnDefinition, Error> NVarCharMax(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.NVarCharMax);

		public static IResult<ColumnDefinition, Error> Date(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Date);

		public static IResult<ColumnDefinition, Error> DateTime(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.DateTime);

		/// <summary>
		/// Omitting the precision passes Maybe&lt;int&gt;.None rather than a default number,
		/// leaving DataType to decide what to render; DateTime2(identifier, 7) instead passes 7
		/// through the implicit int-to-Maybe conversion.
		/// </summary>
		public static IResult<ColumnDefinition, Error> DateTime2(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.DateTime2(Maybe<int>.None));

		public static IResult<ColumnDefinition, Error> DateTime2(this Identifier identifier, int precision) =>
			ColumnDefinition.Create(identifier, DataType.DateTime2(precision));

		public static IResult<ColumnDefinition, Error> DateTimeOffset(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.DateTimeOffset(Maybe<int>.None));

		public static IResult<ColumnDefinition, Error> DateTimeOffset(this Identifier identifier, int precision) =>
			ColumnDefinition.Create(identifier, DataType.DateTimeOffset(precision));

		public static IResult<ColumnDefinition, Error> SmallDateTime(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.SmallDateTime);

		public static IResult<ColumnDefinition, Error> Time(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Time(Maybe<int>.None));

		public static IResult<ColumnDefinition, Error> Time(this Identifier identifier, int precision) =>
			ColumnDefinition.Create(identifier, DataType.Time(precision));

		public static IResult<ColumnDefinition, Error> Bit(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Bit);

		/// <summary>
		/// The three overloads fill precision and scale from the left: Decimal() passes None and
		/// None, Decimal(10) passes 10 and None, Decimal(10, 2) passes 10 and 2. A scale cannot be
		/// given without a precision.
		/// </summary>
		public static IResult<ColumnDefinitionDecimal, Error> Decimal(this Identifier identifier) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Decimal(Maybe<int>.None, Maybe<int>.None));

		public static IResult<ColumnDefinitionDecimal, Error> Decimal(this Identifier identifier, int precision) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Decimal(precision, Maybe<int>.None));

		public static IResult<ColumnDefinitionDecimal, Error> Decimal(this Identifier identifier, int precision, int scale) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Decimal(precision, scale));

		public static IResult<ColumnDefinitionDecimal, Error> Numeric(this Identifier identifier) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Numeric(Maybe<int>.None, Maybe<int>.None));

		public static IResult<ColumnDefinitionDecimal, Error> Numeric(this Identifier identifier, int precision) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Numeric(precision, Maybe<int>.None));

		public static IResult<ColumnDefinitionDecimal, Error> Numeric(this Identifier identifier, int precision, int scale) =>
			ColumnDefinitionDecimal.Create(identifier, DataType.Numeric(precision, scale));

		/// <summary>
		/// Float and Real take an optional length the same way, None when it is omitted.
		/// </summary>
		public static IResult<ColumnDefinition, Error> Float(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Float(Maybe<int>.None));

		public static IResult<ColumnDefinition, Error> Float(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.Float(length));

		public static IResult<ColumnDefinition, Error> Real(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Real(Maybe<int>.None));

		public static IResult<ColumnDefinition, Error> Real(this Identifier identifier, int length) =>
			ColumnDefinition.Create(identifier, DataType.Real(length));

		/// <summary>
		/// The four integer types return ColumnDefinitionInteger and take no size arguments.
		/// </summary>
		public static IResult<ColumnDefinitionInteger, Error> TinyInt(this Identifier identifier) =>
			ColumnDefinitionInteger.Create(identifier, DataType.TinyInt);

		public static IResult<ColumnDefinitionInteger, Error> SmallInt(this Identifier identifier) =>
			ColumnDefinitionInteger.Create(identifier, DataType.SmallInt);

		public static IResult<ColumnDefinitionInteger, Error> Int(this Identifier identifier) =>
			ColumnDefinitionInteger.Create(identifier, DataType.Int);

		public static IResult<ColumnDefinitionInteger, Error> BigInt(this Identifier identifier) =>
			ColumnDefinitionInteger.Create(identifier, DataType.BigInt);

		/// <summary>
		/// SmallMoney and Money yield plain ColumnDefinition results even though they are numeric
		/// types.
		/// </summary>
		public static IResult<ColumnDefinition, Error> SmallMoney(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.SmallMoney);

		public static IResult<ColumnDefinition, Error> Money(this Identifier identifier) =>
			ColumnDefinition.Create(identifier, DataType.Money);
	}
}
