using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Shared.Sql
{
    /// <summary>
    /// The error numbers and message of a <see cref="SqlException"/>.
    /// </summary>
    public class SqlExceptionDetails
    {
        /// <summary>Timeout expired (raised by the client).</summary>
        public const int TimeoutErrorNumber = -2;

        /// <summary>CREATE UNIQUE INDEX terminated because a duplicate key was found.</summary>
        public const int DuplicateKeyInUniqueIndexCreation = 1505;

        public SqlExceptionDetails(SqlException sqlException)
        {
            Message = sqlException?.Message;
            Numbers = sqlException == null
                ? new List<int>()
                : sqlException.Errors.Cast<SqlError>().Select(e => e.Number).ToList();
        }

        public string Message { get; }
        public IReadOnlyList<int> Numbers { get; }
        public int? Number => Numbers.Count > 0 ? Numbers[0] : (int?)null;

        public bool HasErrorNumber(int number) => Numbers.Contains(number);

        public bool HasDuplicateKeyFoundInUniqueIndexCreation() => HasErrorNumber(DuplicateKeyInUniqueIndexCreation);

        public static bool IsTimeout(SqlException sqlException)
        {
            return sqlException != null && sqlException.Errors.Cast<SqlError>().Any(e => e.Number == TimeoutErrorNumber);
        }
    }
}
