namespace Dorlavex.Master.Connections
{
    /// <summary>
    /// Creates wrapped connections that run at the read-uncommitted isolation level.
    /// </summary>
    public interface IIsolatedReadUncommittedSqlConnectionFactory : IWrappedSqlConnectionFactory
    {
    }
}
