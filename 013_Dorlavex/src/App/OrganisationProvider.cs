using System;
using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;
using Shared.Web.App;

namespace Dorlavex.App
{
    /// <summary>
    /// The organisation of the current scope: in the cloud the one whose subdomain the scope runs
    /// in, on premise the installation's own. It is looked up on first use and kept for the scope.
    /// </summary>
    internal class OrganisationProvider : IOrganisationProvider
    {
        public OrganisationProvider(IIsCloudy isCloudy, ISubdomainProvider subdomainProvider, ICloudOrganisationProvider cloudOrganisationProvider, IOnPremOrganisationFactory onPremOrganisationFactory)
        {
            LazyOrganisation = new Lazy<IOrganisation>(() => isCloudy.Is
                ? cloudOrganisationProvider.GetOrganisation(subdomainProvider.Subdomain?.Value)
                : onPremOrganisationFactory.GetOrganisation());
        }

        private Lazy<IOrganisation> LazyOrganisation { get; }

        public IOrganisation Organisation => LazyOrganisation.Value;
    }
}
