namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// Supplies the connection string of the rebates database.
    /// </summary>
    public interface IConnectionStringProvider
    {
        ConnectionString GetConnectionString();
    }
}
