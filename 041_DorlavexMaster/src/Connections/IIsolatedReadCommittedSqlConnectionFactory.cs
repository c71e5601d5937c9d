namespace Dorlavex.Master.Connections
{
    /// <summary>
    /// Creates wrapped connections that run at the read-committed isolation level.
    /// </summary>
    public interface IIsolatedReadCommittedSqlConnectionFactory : IWrappedSqlConnectionFactory
    {
    }
}
