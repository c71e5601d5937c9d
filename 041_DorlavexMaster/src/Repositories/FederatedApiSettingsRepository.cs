using System.Configuration;

using Dorlavex.Master.Repositories;

using Shared;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Gives the federated API address from appSettings. The value is null if the key is missing.
    /// </summary>
    public class FederatedApiSettingsRepository : IFederatedApiSettingsRepository
    {
        //Using direct ConfigurationManager here because these should be specified in the main server Web.config and shouldn't be changeable by the user.
        public string FederatedApiUrl => ConfigurationManager.AppSettings["FederatedApiUrl"];
    }
}
