using Shared.CQS;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Asks whether a SQL Server connection can be opened with the connection string.
    /// </summary>
    public class ConnectionStringTesterQuery : IQuery<ConnectionStringTester.Result>
    {
        public string ConnectionString { get; set; }
    }
}
