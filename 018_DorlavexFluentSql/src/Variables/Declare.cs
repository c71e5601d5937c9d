/*
 * Provides one factory per SQL data type. Each pairs a variable name with a DataType value and
 * returns a DeclareStatement holding no initial value. The statement's EqualTo adds a value
 * afterwards, and SetEqualTo builds an assignment. Arguments go to DataType exactly as given;
 * nothing here checks lengths, precision or scale, so zero or negative numbers pass through.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;

namespace Dorlavex.FluentSql.Variables
{
    public static class Declare
    {
        /// <summary>
        /// For binary types, the length-taking factories pass the int straight to DataType, and the
        /// Max variant takes no length.
        /// </summary>
        public static DeclareStatement Binary(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.Binary(length));
        public static DeclareStatement VarBinary(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.VarBinary(length));
        public static DeclareStatement VarBinaryMax(VariableName identifier) => new DeclareStatement(identifier, DataType.VarBinaryMax);

        /// <summary>
        /// Character types follow the same pattern: fixed and variable lengths come from the
        /// caller, while Max variants take none.
        /// </summary>
        public static DeclareStatement Char(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.Char(length));
        public static DeclareStatement VarChar(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.VarChar(length));
        public static DeclareStatement VarCharMax(VariableName identifier) => new DeclareStatement(identifier, DataType.VarCharMax);
        public static DeclareStatement NChar(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.NChar(length));
        public static DeclareStatement NVarChar(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.NVarChar(length));
        public static DeclareStatement NVarCharMax(VariableName identifier) => new DeclareStatement(identifier, DataType.NVarCharMax);

        /// <summary>
        /// Date, DateTime and SmallDateTime take nothing besides the variable name.
        /// </summary>
        public static DeclareStatement Date(VariableName identifier) => new DeclareStatement(identifier, DataType.Date);
        public static DeclareStatement DateTime(VariableName identifier) => new DeclareStatement(identifier, DataType.DateTime);
        /// <summary>
        /// Overloads without a precision pass Maybe.None to DataType; the others pass the caller's
        /// int.
        /// </summary>
        public static DeclareStatement DateTime2(VariableName identifier) => new DeclareStatement(identifier, DataType.DateTime2(Maybe.None));
        public static DeclareStatement DateTime2(VariableName identifier, int precision) => new DeclareStatement(identifier, DataType.DateTime2(precision));
        public static DeclareStatement DateTimeOffset(VariableName identifier) => new DeclareStatement(identifier, DataType.DateTimeOffset(Maybe.None));
        public static DeclareStatement DateTimeOffset(VariableName identifier, int precision) => new DeclareStatement(identifier, DataType.DateTimeOffset(precision));
        public static DeclareStatement SmallDateTime(VariableName identifier) => new DeclareStatement(identifier, DataType.SmallDateTime);
        /// <summary>
        /// Time uses the same optional-precision pairing as DateTime2 and DateTimeOffset.
        /// </summary>
        public static DeclareStatement Time(VariableName identifier) => new DeclareStatement(identifier, DataType.Time(Maybe.None));
        public static DeclareStatement Time(VariableName identifier, int precision) => new DeclareStatement(identifier, DataType.Time(precision));

        public static DeclareStatement Bit(VariableName identifier) => new DeclareStatement(identifier, DataType.Bit);
        /// <summary>
        /// Scale is a Maybe&lt;int&gt;, so callers pass Maybe.None to leave it out or an int, which
        /// converts implicitly.
        /// </summary>
        public static DeclareStatement Decimal(VariableName identifier, int precision, Maybe<int> scale) => new DeclareStatement(identifier, DataType.Decimal(precision, scale));
        public static DeclareStatement Numeric(VariableName identifier, int precision, Maybe<int> scale) => new DeclareStatement(identifier, DataType.Numeric(precision, scale));
        /// <summary>
        /// Float and Real take a length that is forwarded to DataType like the string lengths.
        /// </summary>
        public static DeclareStatement Float(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.Float(length));
        public static DeclareStatement Real(VariableName identifier, int length) => new DeclareStatement(identifier, DataType.Real(length));
        /// <summary>
        /// Integer and money types take only the variable name.
        /// </summary>
        public static DeclareStatement TinyInt(VariableName identifier) => new DeclareStatement(identifier, DataType.TinyInt);
        public static DeclareStatement SmallInt(VariableName identifier) => new DeclareStatement(identifier, DataType.SmallInt);
        public static DeclareStatement Int(VariableName identifier) => new DeclareStatement(identifier, DataType.Int);
        public static DeclareStatement BigInt(VariableName identifier) => new DeclareStatement(identifier, DataType.BigInt);
        public static DeclareStatement SmallMoney(VariableName identifier) => new DeclareStatement(identifier, DataType.SmallMoney);
        public static DeclareStatement Money(VariableName identifier) => new DeclareStatement(identifier, DataType.Money);
    }
}
