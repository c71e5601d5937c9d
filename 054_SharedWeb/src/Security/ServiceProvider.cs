/*
 * Derives SAML service-provider URLs and options from the application's configured URL, falling
 * back to the server URL passed in from the request. The configured URL is parsed once, lazily,
 * and becomes the organisation identifier; EntityID appends "/SAML" to it, and the ACS and
 * metadata URLs build on EntityID. Options come from the shared AuthServicesOptionsManager, keyed
 * by that identifier, unless a subclass sets optionsOverride. ConfigureOptionsForRequest writes
 * the public origin and audience restriction into those shared options.
 */
namespace Shared.Web.Security
{
    using System;
    using Kentor.AuthServices.Configuration;
    using Shared.Web.Infrastructure;
    using Shared.Web.Utilities;

    public class ServiceProvider
    {
        protected const string LOCAL_HOST = "localhost";
        protected IAppContext appContext;
        protected Lazy<Uri> lazyApplicationUri;
        protected SPOptions optionsOverride;
        protected string serverUrl;

        public ServiceProvider(IAppContext appContext, string serverUrlFromRequest)
        {
            this.appContext = appContext;
            serverUrl = serverUrlFromRequest;

            // Runs only on first read, and the result, including null, is kept for this instance.
            // Any exception from reading or parsing ApplicationUrl yields null, which sends the
            // identifier to serverUrl.
            lazyApplicationUri = new Lazy<Uri>(() =>
            {
                try
                {
                    return new Uri(appContext.ApplicationUrl);
                }
                catch
                {
                    // ignore
                }

                return null;
            });
        }

        public string AcsUrl
        {
            get { return UrlUtilities.UrlCombine(EntityID.ToString(), "Acs"); }
        }

        public Uri EntityID
        {
            // A new Uri is built on every read and throws if the combined string is not a valid
            // absolute URI.
            get { return new Uri(UrlUtilities.UrlCombine(OrganisationConfigurationIdentifier, "/SAML")); }
        }

        public string MetadataUrl
        {
            get { return EntityID.ToString(); }
        }

        public SPOptions Options
        {
            get
            {
                // Only subclasses can set this, since the field is protected and has no setter.
                if (optionsOverride != null)
                {
                    return optionsOverride;
                }

                return AuthServicesOptionsManager.Instance.GetOrCreateAuthServicesOptions(OrganisationConfigurationIdentifier).SPOptions;
            }
        }

        public string OrganisationConfigurationIdentifier
        {
            get
            {
                if (lazyApplicationUri.Value != null)
                {
                    return lazyApplicationUri.Value.ToString();
                }

                return serverUrl;
            }
        }

        /// <summary>
        /// Some properties require a Request context in order to build.  This method tries to force them all to build at this point.
        /// </summary>
        public virtual void ConfigureOptionsForRequest()
        {
            var options = AuthServicesOptionsManager.Instance.GetOrCreateAuthServicesOptions(OrganisationConfigurationIdentifier).SPOptions;
            if (lazyApplicationUri.Value != null)
            {
                options.PublicOrigin = lazyApplicationUri.Value;
            }

            // Clearing before adding keeps only the current entity ID when this runs more than
            // once.
            options.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Clear();
            try
            {
                // If EntityID throws, the audience list is left empty.
                options.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Add(EntityID);
            }
            catch
            {
            }
        }
    }
}
