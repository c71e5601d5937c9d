namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// The federated API address.
    /// </summary>
    public interface IFederatedApiSettingsRepository
    {
        string FederatedApiUrl { get; }
    }
}
