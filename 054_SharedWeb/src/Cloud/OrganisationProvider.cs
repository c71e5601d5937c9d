using System;
using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;
using Shared.Web.App;

// The web application names this namespace; the type lives here, beside the on-premises
// organisation factory it hands on to, which Dorlavex.Cloud can't reference.
namespace Dorlavex.Cloud.Organisations
{
    /// <summary>
    /// The organisation of the current request: on the cloud, the organisation the request's
    /// subdomain belongs to (null when there is no subdomain or no such organisation); on premises,
    /// the installation's own. Worked out once, when first asked for.
    /// </summary>
    public class OrganisationProvider : IOrganisationProvider
    {
        private readonly Lazy<IOrganisation> organisation;

        public OrganisationProvider(
            IIsCloudy isCloudy,
            ISubdomainProvider subdomainProvider,
            ICloudOrganisationProvider cloudOrganisationProvider,
            IOnPremOrganisationFactory onPremOrganisationFactory)
        {
            organisation = new Lazy<IOrganisation>(() => isCloudy.Is
                ? cloudOrganisationProvider.GetOrganisation(subdomainProvider.Subdomain?.Value)
                : onPremOrganisationFactory.GetOrganisation());
        }

        public IOrganisation Organisation => organisation.Value;
    }
}
