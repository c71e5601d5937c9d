/*
 * Models SQL Server column types as renderable elements. Every concrete constructor is internal,
 * so outside this assembly the static factories on DataType are the way to obtain a type, and each
 * factory call returns a fresh instance. A type renders through SQL: fixed types emit their bare
 * TypeName. The length family and the precision-and-scale family append a parenthesised list of
 * whichever optional arguments are present. Types report no child elements, and marker interfaces
 * group them into date-time, bit, decimal, float, integer and money kinds.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Function
{
    public abstract class DataType : IDataType
    {
        internal const int DefaultDateTimePrecision = 7;
        internal const int DefaultDecimalPrecision = 18;
        internal const int DefaultFloatLength = 53;

        /// <summary>
        /// Keyword emitted by SQL; the MAX variants put the (MAX) suffix into this name because
        /// they derive straight from DataType and take no arguments.
        /// </summary>
        protected abstract string TypeName { get; }

        /// <summary>
        /// Length-taking factories accept Maybe&lt;int&gt;; passing Maybe&lt;int&gt;.None leaves
        /// the parentheses off, so Binary(None) renders BINARY while Binary(16) renders BINARY(16).
        /// </summary>
        public static BinaryDataType Binary(Maybe<int> length) => new BinaryDataType(length);
        public static VarBinaryDataType VarBinary(Maybe<int> length) => new VarBinaryDataType(length);
        /// <summary>
        /// Property-style factories build a new object on every read, so two reads never return the
        /// same instance.
        /// </summary>
        public static VarBinaryMaxDataType VarBinaryMax => new VarBinaryMaxDataType();
        public static ImageDataType Image => new ImageDataType();

        /// <summary>
        /// Character types mirror the binary ones: fixed and variable lengths take
        /// Maybe&lt;int&gt;, while the MAX and legacy TEXT types take no argument.
        /// </summary>
        public static CharDataType Char(Maybe<int> length) => new CharDataType(length);
        public static VarCharDataType VarChar(Maybe<int> length) => new VarCharDataType(length);
        public static VarCharMaxDataType VarCharMax => new VarCharMaxDataType();
        public static TextDataType Text => new TextDataType();

        public static NCharDataType NChar(Maybe<int> length) => new NCharDataType(length);
        public static NVarCharDataType NVarChar(Maybe<int> length) => new NVarCharDataType(length);
        public static NVarCharMaxDataType NVarCharMax => new NVarCharMaxDataType();
        public static NTextDataType NText => new NTextDataType();

        public static DateDataType Date => new DateDataType();
        public static DateTimeDataType DateTime => new DateTimeDataType();
        /// <summary>
        /// Precision for DATETIME2, DATETIMEOFFSET and TIME travels through the length slot of
        /// DataTypeWithLength, so DateTime2(3) renders DATETIME2(3).
        /// </summary>
        public static DateTime2DataType DateTime2(Maybe<int> precision) => new DateTime2DataType(precision);
        public static DateTimeOffsetDataType DateTimeOffset(Maybe<int> precision) => new DateTimeOffsetDataType(precision);
        public static SmallDateTimeDataType SmallDateTime => new SmallDateTimeDataType();
        public static TimeDataType Time(Maybe<int> precision) => new TimeDataType(precision);

        public static BitDataType Bit => new BitDataType();

        /// <summary>
        /// Precision comes before scale in the rendered list: Decimal(10, 2) renders DECIMAL(10,
        /// 2), and with both absent it renders DECIMAL.
        /// </summary>
        public static DecimalDataType Decimal(Maybe<int> precision, Maybe<int> scale) => new DecimalDataType(precision, scale);
        public static NumericDataType Numeric(Maybe<int> precision, Maybe<int> scale) => new NumericDataType(precision, scale);

        public static FloatDataType Float(Maybe<int> length) => new FloatDataType(length);
        public static RealDataType Real(Maybe<int> length) => new RealDataType(length);

        /// <summary>
        /// Integer, bit, money and unique-identifier types have no arguments and render their bare
        /// keyword, e.g. BIGINT.
        /// </summary>
        public static TinyIntDataType TinyInt => new TinyIntDataType();
        public static SmallIntDataType SmallInt => new SmallIntDataType();
        public static IntDataType Int => new IntDataType();
        public static BigIntDataType BigInt => new BigIntDataType();

        public static SmallMoneyDataType SmallMoney => new SmallMoneyDataType();
        public static MoneyDataType Money => new MoneyDataType();

        public static UniqueIdentifierDataType UniqueIdentifier => new UniqueIdentifierDataType();

        /// <summary>
        /// Joins the arguments that carry a value with a comma and a space, in the order given.
        /// Absent ones contribute nothing, so an all-empty call yields an empty string.
        /// </summary>
        protected string ChooseArguments(params Maybe<string>[] optionalArguments) =>
            string.Join(", ", optionalArguments.Choose());

        /// <summary>
        /// Wraps the chosen arguments in parentheses, or returns an empty string when none are
        /// present, so that the type name stands alone.
        /// </summary>
        protected string ChooseArgumentList(params Maybe<string>[] optionalArguments)
        {
            var args = ChooseArguments(optionalArguments);

            // Any() here iterates the characters of the joined string, so it is false exactly when
            // the join produced the empty string.
            if (!args.Any())
                return string.Empty;

            return "(" + args + ")";
        }

        public virtual string SQL => TypeName;

        /// <summary>
        /// Types are leaves of the element tree and report no children.
        /// </summary>
        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    /// <summary>
    /// Types with a single optional size argument, used for character and binary lengths, float
    /// lengths and fractional-second precision.
    /// </summary>
    public abstract class DataTypeWithLength : DataType
    {
        private readonly Maybe<int> _length;
        protected DataTypeWithLength(Maybe<int> length)
        {
            _length = length;
        }

        /// <summary>
        /// Example: NVarChar(50) gives TypeName NVARCHAR followed by (50), rendering NVARCHAR(50).
        /// </summary>
        public override string SQL => TypeName + ChooseArgumentList(_length.MapToString());
    }

    /// <summary>
    /// Types rendered with an optional precision and scale pair.
    /// </summary>
    public abstract class DataTypeWithPrecisionAndScale : DataType
    {
        private readonly Maybe<int> _precision;
        private readonly Maybe<int> _scale;

        protected DataTypeWithPrecisionAndScale(Maybe<int> precision, Maybe<int> scale)
        {
            _precision = precision;
            _scale = scale;
        }

        /// <summary>
        /// Both values are turned into text first, and the pair is emitted in precision, scale
        /// order inside one set of parentheses.
        /// </summary>
        public override string SQL => TypeName + ChooseArgumentList(_precision.MapToString(), _scale.MapToString());
    }

    public class BinaryDataType : DataTypeWithLength
    {
        internal BinaryDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "BINARY";
    }

    public class VarBinaryDataType : DataTypeWithLength
    {
        internal VarBinaryDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "VARBINARY";
    }

    /// <summary>
    /// Derives from DataType rather than DataTypeWithLength, so it takes no length and always
    /// renders VARBINARY(MAX).
    /// </summary>
    public class VarBinaryMaxDataType : DataType
    {
        internal VarBinaryMaxDataType() {}

        protected override string TypeName => "VARBINARY(MAX)";
    }

    public class ImageDataType : DataType
    {
        internal ImageDataType() { }

        protected override string TypeName => "IMAGE";
    }

    public class CharDataType : DataTypeWithLength
    {
        internal CharDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "CHAR";
    }

    public class VarCharDataType : DataTypeWithLength
    {
        internal VarCharDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "VARCHAR";
    }

    public class VarCharMaxDataType : DataType
    {
        internal VarCharMaxDataType() {}

        protected override string TypeName => "VARCHAR(MAX)";
    }

    public class TextDataType : DataType
    {
        internal TextDataType() { }

        protected override string TypeName => "TEXT";
    }

    public class NCharDataType : DataTypeWithLength
    {
        internal NCharDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "NCHAR";
    }

    public class NVarCharDataType : DataTypeWithLength
    {
        internal NVarCharDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "NVARCHAR";
    }

    public class NVarCharMaxDataType : DataType
    {
        internal NVarCharMaxDataType() {}

        protected override string TypeName => "NVARCHAR(MAX)";
    }

    public class NTextDataType : DataType
    {
        internal NTextDataType() { }

        protected override string TypeName => "NTEXT";
    }

    /// <summary>
    /// Implements IDateTimeDataType like the other date and time types below; DATE itself takes no
    /// precision argument.
    /// </summary>
    public class DateDataType : DataType, IDateTimeDataType
    {
        internal DateDataType() { }

        protected override string TypeName => "DATE";
    }

    public class DateTimeDataType : DataType, IDateTimeDataType
    {
        internal DateTimeDataType() { }

        protected override string TypeName => "DATETIME";
    }

    public class DateTime2DataType : DataTypeWithLength, IDateTimeDataType
    {
        internal DateTime2DataType(Maybe<int> precision) : base(precision) { }

        protected override string TypeName => "DATETIME2";
    }

    public class DateTimeOffsetDataType : DataTypeWithLength, IDateTimeDataType
    {
        internal DateTimeOffsetDataType(Maybe<int> precision) : base(precision) { }

        protected override string TypeName => "DATETIMEOFFSET";
    }

    public class SmallDateTimeDataType : DataType, IDateTimeDataType
    {
        internal SmallDateTimeDataType() { }

        protected override string TypeName => "SMALLDATETIME";
    }

    public class TimeDataType : DataTypeWithLength, IDateTimeDataType
    {
        internal TimeDataType(Maybe<int> precision) : base(precision) { }

        protected override string TypeName => "TIME";
    }

    public class BitDataType : DataType, IBitDataType
    {
        internal BitDataType() { }

        protected override string TypeName => "BIT";
    }

    public class DecimalDataType : DataTypeWithPrecisionAndScale, IDecimalDataType
    {
        internal DecimalDataType(Maybe<int> precision, Maybe<int> scale) : base(precision, scale) { }

        protected override string TypeName => "DECIMAL";
    }

    public class NumericDataType : DataTypeWithPrecisionAndScale, IDecimalDataType
    {
        internal NumericDataType(Maybe<int> precision, Maybe<int> scale) : base(precision, scale) { }

        protected override string TypeName => "NUMERIC";
    }

    /// <summary>
    /// FLOAT and REAL both accept an optional length and share IFloatDataType.
    /// </summary>
    public class FloatDataType : DataTypeWithLength, IFloatDataType
    {
        internal FloatDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "FLOAT";
    }

    public class RealDataType : DataTypeWithLength, IFloatDataType
    {
        internal RealDataType(Maybe<int> length) : base(length) { }

        protected override string TypeName => "REAL";
    }

    public class TinyIntDataType : DataType, IIntegerDataType
    {
        internal TinyIntDataType() { }

        protected override string TypeName => "TINYINT";
    }

    public class SmallIntDataType : DataType, IIntegerDataType
    {
        internal SmallIntDataType() { }

        protected override string TypeName => "SMALLINT";
    }

    public class IntDataType : DataType, IIntegerDataType
    {
        internal IntDataType() { }

        protected override string TypeName => "INT";
    }

    public class BigIntDataType : DataType, IIntegerDataType
    {
        internal BigIntDataType() { }

        protected override string TypeName => "BIGINT";
    }

    public class SmallMoneyDataType : DataType, IMoneyDataType
    {
        internal SmallMoneyDataType() { }

        protected override string TypeName => "SMALLMONEY";
    }

    public class MoneyDataType : DataType, IMoneyDataType
    {
        internal MoneyDataType() { }

        protected override string TypeName => "MONEY";
    }

    /// <summary>
    /// Unlike the other families, this type carries none of the marker interfaces.
    /// </summary>
    public class UniqueIdentifierDataType : DataType
    {
        internal UniqueIdentifierDataType() {}

        protected override string TypeName => "UNIQUEIDENTIFIER";
    }
}
