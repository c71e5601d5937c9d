using System;
using System.Data.SqlClient;

namespace Shared.Sql
{
    /// <summary>
    /// A command that ran past its timeout.
    /// </summary>
    [Serializable]
    public class SqlTimeoutException : SqlExecutionException
    {
        public SqlTimeoutException(string sql, SqlException sqlException)
            : base(sqlException?.Message, sql, sqlException)
        {
        }

        private SqlTimeoutException(string message, string sql, SqlException sqlException)
            : base(message, sql, sqlException)
        {
        }

        /// <summary>
        /// The same timeout, with a message saying what was being done, e.g. "Timed out creating
        /// 'Customer' dimension table. ...".
        /// </summary>
        public SqlTimeoutException WithContext(string context)
        {
            return new SqlTimeoutException($"Timed out {context}. {Message}", Sql, InnerException as SqlException);
        }
    }
}
