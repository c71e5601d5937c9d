namespace Dorlavex.Identity
{
    /// <summary>
    /// The names of one organisation's databases.
    /// </summary>
    public interface IOrganisationDatabases
    {
        string MasterDatabase { get; }
        string SyncDatabase { get; }
        string RebatesDatabase { get; }
        string CRMDatabase { get; }
    }
}
