namespace Shared.Sql.Connection
{
    /// <summary>
    /// Creates a new connection to the database this factory is bound to.
    /// </summary>
    public interface IRebatesSqlConnectionFactory
    {
        IWrappedSqlConnection CreateSqlConnection();
    }
}
