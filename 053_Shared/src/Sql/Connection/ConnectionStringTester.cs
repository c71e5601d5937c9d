using System;
using System.Data.SqlClient;
using Shared.CQS;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Opens (and closes) a connection with the query's connection string; any failure, a malformed
    /// string included, comes back as a failed result carrying the exception.
    /// </summary>
    public class ConnectionStringTester : IQueryHandler<ConnectionStringTesterQuery, ConnectionStringTester.Result>
    {
        public Result Handle(ConnectionStringTesterQuery query)
        {
            try
            {
                using (var connection = new SqlConnection(query.ConnectionString))
                {
                    connection.Open();
                }
                return new Result { Passed = true };
            }
            catch (Exception e)
            {
                return new Result { Passed = false, Error = e };
            }
        }

        public class Result
        {
            public bool Passed { get; set; }
            public Exception Error { get; set; }
        }
    }
}
