/*
 * Builds an organisation from a cloud flag, a subdomain and connection strings.
 */
using Dorlavex.Identity;

namespace Dorlavex.App
{
    public interface IOrganisationFactory
    {
        IOrganisation Create(bool isCloud, Subdomain subdomain, IConnectionStrings connectionStrings);
    }
}
