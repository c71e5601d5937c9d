namespace Dorlavex.Sync.Client.SyncApi
{
    /// <summary>
    /// What the service's ping endpoint says about it.
    /// </summary>
    public enum ServiceStatus
    {
        Unknown,
        Available,
        Upgrading
    }
}
