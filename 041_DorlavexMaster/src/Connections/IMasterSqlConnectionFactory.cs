using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    /// <summary>
    /// Opens wrapped connections to the master database.
    /// </summary>
    public interface IMasterSqlConnectionFactory : IBoundSqlConnectionFactory
    {
        IWrappedSqlConnection CreateSqlConnection();
    }
}
