using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    /// <summary>
    /// Creates wrapped SQL connections.
    /// </summary>
    public interface IWrappedSqlConnectionFactory
    {
        /// <summary>
        /// Creates a DB Connection that is already wrapped to handle transient errors.
        /// </summary>
        IWrappedSqlConnection CreateSqlConnection(string connectionString);
    }
}
