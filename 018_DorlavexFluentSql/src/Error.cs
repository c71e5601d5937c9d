/*
 * Carries a failure message for SQL generation and turns a string-or-Error result into text: the
 * SQL on success, otherwise the message after a prefix.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql
{
    public sealed class Error
    {
        /// <summary>
        /// Starts with the SQL line-comment marker, so an error written into a script stays a
        /// comment.
        /// </summary>
        public const string SQL_ERROR_PREFIX = "-- SQL Error: ";

        public string Message { get; }

        internal Error(string message)
        {
            Message = message;
        }

        public override string ToString() => Message;
    }

    public static class ISQLElementResultExtensions
    {
        public static string ToSQLOrError(this IResult<string, Error> result)
        {
            return result.IsSuccess
                ? result.Value
                : Error.SQL_ERROR_PREFIX + result.Error.Message;
        }
    }
}
