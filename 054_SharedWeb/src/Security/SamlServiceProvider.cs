/*
 * Describes this application as a SAML service provider for one request. Its identifier, entity
 * ID, assertion consumer URL and metadata URL come from the configured application URL, or from
 * the request's server URL when that cannot be parsed. Options come from an override when a
 * subclass sets one, and otherwise from the options manager entry for the identifier.
 * ConfigureOptionsForRequest adjusts that entry's public origin and accepted audience.
 */
using System;
using System.IdentityModel.Metadata;
using Kentor.AuthServices.Configuration;
using Shared.Web.Utilities;
using Shared.Web.Infrastructure;
using Shared.Web.Security.SSO.SAML;

namespace Shared.Web.Security
{
    public class SamlServiceProvider : ISamlServiceProvider
    {
        protected const string LOCAL_HOST = "localhost";

        protected IAppContext appContext;
        protected Lazy<Uri> lazyApplicationUri;
        protected SPOptions optionsOverride;
        protected string serverUrl;

        public SamlServiceProvider(IAppContext appContext, string serverUrlFromRequest)
        {
            this.appContext = appContext;
            serverUrl = serverUrlFromRequest;
            // Parsed once per instance; a null or malformed application URL yields null instead of
            // an exception.
            lazyApplicationUri = new Lazy<Uri>(() =>
            {
                try
                {
                    return new Uri(appContext.ApplicationUrl);
                }
                catch { }

                return null;
            });
        }

        public string AcsUrl => UrlUtilities.UrlCombine(EntityID.ToString(), "Acs");
        public Uri EntityID => new Uri(UrlUtilities.UrlCombine(OrganisationConfigurationIdentifier, "/SAML"));

        public string MetadataUrl => EntityID.ToString();

        public SPOptions Options
        {
            get
            {
                // Only subclasses set the override; CloudServiceProvider uses it to pin the
                // default options.
                if (optionsOverride!=null)
                {
                    return optionsOverride;
                }

                var options = AuthServicesOptionsManager.Instance.GetOrCreateAuthServicesOptions(OrganisationConfigurationIdentifier);
                return options.SPOptions;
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

        // OWIN startup needs to create the SPOptions from Web.Config as described here:
        // https://github.com/KentorIT/authservices/blob/master/doc/SAML2Config.md
        // so we override them here for this particular request
        public virtual void ConfigureOptionsForRequest()
        {
            var spo = AuthServicesOptionsManager.Instance.GetOrCreateAuthServicesOptions(OrganisationConfigurationIdentifier).SPOptions;
            if (lazyApplicationUri.Value != null)
            {
                // for the SAML 2.0 Entity ID
                spo.PublicOrigin = lazyApplicationUri.Value;
            }

            // hack to get skip the AudienceRestrictionException
            // https://github.com/KentorIT/authservices/issues/213
            spo.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Clear();
            // After the clear, the entity ID becomes the only allowed audience. If building the
            // entity ID throws, the list stays empty.
            try
            {
                spo.SystemIdentityModelIdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Add(EntityID);
            }
            catch { }
        }
    }
}
