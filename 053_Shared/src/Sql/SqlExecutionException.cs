using System;
using System.Data.SqlClient;

namespace Shared.Sql
{
    /// <summary>
    /// Thrown by the wrapped connections when SQL Server rejects a command. The
    /// <see cref="SqlException"/> is the inner exception; <see cref="Sql"/> is the command text.
    /// </summary>
    [Serializable]
    public class SqlExecutionException : Exception
    {
        public SqlExecutionException(string sql, SqlException sqlException)
            : this(sqlException?.Message, sql, sqlException)
        {
        }

        protected SqlExecutionException(string message, string sql, SqlException sqlException)
            : base(message, sqlException)
        {
            Sql = sql;
            SqlExceptionDetails = new SqlExceptionDetails(sqlException);
        }

        public string Sql { get; }
        public SqlExceptionDetails SqlExceptionDetails { get; }

        /// <summary>
        /// The exception to throw for a failed command: a <see cref="SqlTimeoutException"/> when
        /// the command timed out.
        /// </summary>
        public static SqlExecutionException From(string sql, SqlException sqlException)
        {
            return SqlExceptionDetails.IsTimeout(sqlException)
                ? new SqlTimeoutException(sql, sqlException)
                : new SqlExecutionException(sql, sqlException);
        }
    }
}
