using Dorlavex.Identity;

namespace Dorlavex.App
{
    /// <summary>
    /// Looks an organisation up from the cloud database by its subdomain.
    /// </summary>
    public interface ICloudOrganisationResolver
    {
        /// <summary>
        /// The organisation with this subdomain, or null for a null subdomain.
        /// </summary>
        IOrganisation GetOrganisation(string subdomain);
    }
}
