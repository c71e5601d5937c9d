/*
 * Resolves a cloud organisation from its subdomain by looking it up in the DorlavexCloud database
 * through CloudContext. Each result is kept in a dictionary for the life of this resolver, so
 * later calls for the same subdomain skip the database.
 */
using System.Configuration;
using System.Collections.Generic;
using Dorlavex.Cloud;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;
using Shared.App.Session;
using Shared.Models;
using Shared.Web.App;

namespace Dorlavex.App
{
    internal class CloudOrganisationResolver : ICloudOrganisationResolver, ICloudOrganisationProvider
    {
        /// <summary>
        /// Keyed by subdomain exactly as given, using the default case-sensitive comparer, so
        /// "Demo" and "demo" are cached separately. Entries are never removed.
        /// </summary>
        private IDictionary<string, IOrganisation> CrudePerInstanceCache { get; } = new Dictionary<string, IOrganisation>();

        public CloudOrganisationResolver(IApplicationConfiguration configuration)
        {
            Configuration = configuration;
        }

        private IApplicationConfiguration Configuration { get; }
        private string SqlConnectionString => Configuration.DorlavexCloudConnectionString.ConnectionString;

        /// <summary>
        /// Gets an organisation given subdomain
        /// </summary>
        public IOrganisation GetOrganisation(string subdomain)
        {
            // Dictionary lookups throw on a null key, so null is answered before the cache is
            // touched.
            if (subdomain == null)
            {
                return null;
            }

            if (!CrudePerInstanceCache.TryGetValue(subdomain, out var organisation))
            {
                // The context is opened only on a cache miss and disposed once the organisation is
                // built.
                using (var cloudContext = new CloudContext(SqlConnectionString))
                {
                    Organisation persistedOrganisation = cloudContext.Organisations.GetBySubdomain(subdomain);

                    // The ID comes from the persisted row's OrganisationUUID. The subdomain is the
                    // one passed in, not one read back from the row.
                    organisation = new CloudOrganisation(OrganisationID.Create(persistedOrganisation.OrganisationUUID), Subdomain.Create(subdomain), persistedOrganisation);

                    CrudePerInstanceCache[subdomain] = organisation;
                }
            }

            return organisation;
        }
    }
}
