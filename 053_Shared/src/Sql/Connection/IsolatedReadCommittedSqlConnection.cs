using System.Data;
using System.Data.SqlClient;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// A wrapped connection whose session and transactions run at READ COMMITTED isolation.
    /// </summary>
    public class IsolatedReadCommittedSqlConnection : WrappedSqlConnection
    {
        public IsolatedReadCommittedSqlConnection(string connectionString) : base(connectionString)
        {
        }

        public IsolatedReadCommittedSqlConnection(SqlConnection connection) : base(connection)
        {
        }

        protected override IsolationLevel? SessionIsolationLevel => IsolationLevel.ReadCommitted;
    }
}
