using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// Finds a cloud organisation by its subdomain.
    /// </summary>
    public interface ICloudOrganisationProvider
    {
        IOrganisation GetOrganisation(string subdomain);
    }
}
