using CSharpFunctionalExtensions;
using Vogen;

namespace Dorlavex.ETL
{
    /// <summary>
    /// The name of a column in a SQL Server table or view, as the sync model stores it (unquoted).
    /// Compare names with <see cref="SqlColumnNameComparer"/>, which follows SQL Server's
    /// case-insensitive matching, rather than with plain equality.
    /// </summary>
    [ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
    public partial struct SqlColumnName
    {
        /// <summary>
        /// A SQL Server identifier is a sysname, so at most 128 characters.
        /// </summary>
        private static Validation Validate(string value) =>
            value is null
            ? Validation.Invalid("SQL Column Name cannot be null.")
            : value.Trim().Length == 0
            ? Validation.Invalid("SQL Column Name cannot be empty.")
            : value.Length > 128
            ? Validation.Invalid("SQL Column Name cannot be longer than 128 characters.")
            : Validation.Ok;

        /// <summary>
        /// A null name gives None; any other name goes through From and its validation.
        /// </summary>
        public static Maybe<SqlColumnName> FromOptional(string value) =>
            value == null ? Maybe<SqlColumnName>.None : From(value);
    }
}
