/*
 * Returns cloud organisations by subdomain, caching each in the in-process cache under the current
 * session ID so later requests in that session skip the resolver. Without a session it goes
 * straight to the resolver, which keeps its own per-instance dictionary. Lookup failures become
 * null, and ClearCachedOrganisation drops one subdomain's entry for the current session.
 */
using System;
using Shared.App.Session;
using Dorlavex.Identity;
using Shared.Web.App;
using NLog;
using System.Web;

namespace Dorlavex.App
{
    /// <summary>
    /// An organisation that is resolved from a subdomain, which is then cached
    /// </summary>
    internal class SessionCachedCloudOrganisationProvider : ICloudOrganisationProvider
    {
        private readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        public SessionCachedCloudOrganisationProvider(ICloudOrganisationResolver cloudOrganisationResolver, IHttpContextAccessor httpContextAccessor)
        {
            // The HttpContext is captured once at construction, so this provider only sees the
            // session of the request it was created for.
            HttpContext = httpContextAccessor.HttpContext;
            CloudOrganisationResolver = cloudOrganisationResolver;
        }

        private HttpContextBase HttpContext { get; }
        private ICloudOrganisationResolver CloudOrganisationResolver { get; }

        /// <inheritdoc />
        public void ClearCachedOrganisation(string subdomain)
        {
            // Removes the entry only for the current session; other sessions keep their cached
            // organisation.
            Shared.Cache.InProcCache.TryRemove(HttpContext?.Session?.SessionID, nameof(SessionCachedCloudOrganisationProvider), OrganisationCacheKey(subdomain));
        }

        /// <inheritdoc />
        public IOrganisation GetOrganisationIgnoreCache(string subdomain)
        {
            // Bypasses only this session cache. The resolver may still answer from its own
            // dictionary.
            return CloudOrganisationResolver.GetOrganisation(subdomain);
        }

        /// <summary>
        /// Gets an organisation from the subdomain
        /// </summary>
        public IOrganisation GetOrganisation(string subdomain)
        {
            // Null is answered before building a cache key or calling the resolver.
            if (subdomain == null)
            {
                return null;
            }

            // Any exception, from the cache or from the resolver, is swallowed and turned into
            // null, so callers cannot tell a failure from a null subdomain.
            try
            {
                if (HttpContext?.Session != null)
                {
                    var sessionId = HttpContext?.Session?.SessionID;
                    var cacheKey = OrganisationCacheKey(subdomain);
                    // On a miss the organisation is resolved and stored under this session,
                    // namespaced by the class name and a per-subdomain key.
                    if (!Shared.Cache.InProcCache.TryGetAs(sessionId, nameof(SessionCachedCloudOrganisationProvider), cacheKey, out IOrganisation organisation))
                    {
                        organisation = CloudOrganisationResolver.GetOrganisation(subdomain);

                        Shared.Cache.InProcCache.Set(sessionId, nameof(SessionCachedCloudOrganisationProvider), cacheKey, organisation);
                    }

                    return organisation;
                }

                // With no session there is nothing to key the cache by, so each call goes to the
                // resolver.
                return CloudOrganisationResolver.GetOrganisation(subdomain);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Key for the organisation cache
        /// </summary>
        private static string OrganisationCacheKey(string subdomain)
        {
            // For example, the subdomain "demo" gives the key "organisation-demo".
            return "organisation-" + subdomain;
        }   
    }
}
