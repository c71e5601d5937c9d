using System.Data;
using System.Data.SqlClient;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A wrapped connection whose session and transactions run at READ UNCOMMITTED isolation.
    /// </summary>
    public class IsolatedReadUncommittedSqlConnection : WrappedSqlConnection
    {
        public IsolatedReadUncommittedSqlConnection(string connectionString) : base(connectionString)
        {
        }

        public IsolatedReadUncommittedSqlConnection(SqlConnection connection) : base(connection)
        {
        }

        protected override IsolationLevel? SessionIsolationLevel => IsolationLevel.ReadUncommitted;
    }
}
