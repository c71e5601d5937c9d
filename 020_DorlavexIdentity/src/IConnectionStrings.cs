namespace Dorlavex.Identity
{
    /// <summary>
    /// The connection strings of one organisation's databases.
    /// </summary>
    public interface IConnectionStrings
    {
        string MasterConnectionString { get; }
        string SyncConnectionString { get; }
        string RebatesConnectionString { get; }
        string CRMConnectionString { get; }
    }
}
