/*
 * Configures SAML single sign-on through Kentor AuthServices on top of OWIN, and provides an MVC
 * result that starts an external login challenge. AuthServicesOptionsManager holds one lazily
 * built default options object, with service provider details taken from the constant brand. It
 * also keeps per-configuration options in that object's ConfigOptions map, created on first
 * request for an ID. Identity providers are attached to one of those options sets, replacing
 * whatever was there.
 */
using Kentor.AuthServices;
using Kentor.AuthServices.Configuration;
using Kentor.AuthServices.Owin;
using Kentor.AuthServices.WebSso;
using System;
using System.Collections.Generic;
using System.IdentityModel.Metadata;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity.Owin;
using Dorlavex.Branding;
using Shared.Security.Signing;
using Shared.Web.Infrastructure;
using Shared.Web.Security.SSO.SAML;
using Shared.Web.Utilities;

namespace Shared.Web.Security
{
    public class ChallengeResult : HttpUnauthorizedResult
    {
        /// <summary>
        /// Stores the authentication type to challenge and the URI the middleware should return to
        /// once the external sign-in finishes.
        /// </summary>
        public ChallengeResult(string provider, string redirectUri)
        {
            LoginProvider = provider;
            RedirectUri = redirectUri;
        }

        public string LoginProvider { get; set; }
        public string RedirectUri { get; set; }

        /// <summary>
        /// The base 401 result is not run here; instead a challenge is recorded on the OWIN
        /// authentication manager for LoginProvider, and the matching middleware acts on it when
        /// the response goes out.
        /// </summary>
        public override void ExecuteResult(ControllerContext context)
        {
            var owinContext = context.HttpContext.GetOwinContext();
            owinContext.Authentication.Challenge(
                new Microsoft.Owin.Security.AuthenticationProperties { RedirectUri = RedirectUri },
                LoginProvider);
        }
    }

    public class AuthServicesOptionsManager
    {
        #region Member Fields

        public const string AUTH_MODULE_PATH = "/SAML";
        public const string AUTHENTICATION_TYPE = "SamlViaAuthServices"; // this fella needs to be unique
        public const string ENVIRONMENT_CONFIG_ID_KEY = "KentorAuthServices.configID";
        public const string ENVIRONMENT_IDP_KEY = "KentorAuthServices.idp";
        private const string EXTERNAL_SIGN_IN_CALLBACK_RELATIVE_URI = "/Security/ExternalSignInCallback";
        /// <summary>
        /// Set once by Instance and shared by every caller for the life of the process.
        /// </summary>
        private static AuthServicesOptionsManager Singleton;

        #endregion Member Fields

        #region Constructors

        /// <summary>
        /// Builds the default options whose service provider entity ID comes from the brand's
        /// organisation URL joined with AUTH_MODULE_PATH.
        /// </summary>
        private AuthServicesOptionsManager()
        {
            var constantBrandProvider = new ConstantBrandProvider();

            var brandProvider = constantBrandProvider;
            var saml = brandProvider.GetBrand().Saml;

            this.AuthServicesMiddlewareOptions = this.CreateAuthServicesOptions(saml.OrganisationUrl);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Created on first read; later reads return the same object and its accumulated
        /// ConfigOptions entries.
        /// </summary>
        public static AuthServicesOptionsManager Instance
        {
            get
            {
                if (Singleton == null)
                {
                    Singleton = new AuthServicesOptionsManager();
                }
                return Singleton;
            }
        }

        public KentorAuthServicesAuthenticationOptions AuthServicesMiddlewareOptions { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A null entity ID or a blank ID string leaves the options untouched. Otherwise the target
        /// options end up with exactly one identity provider, built from the given values and
        /// linked to that options set's SPOptions. A blank orgConfigID changes the default options.
        /// </summary>
        public void AddOrReplaceIdentityProvider(string orgConfigID, EntityId entityID, Uri singleSignOnServiceURI,
            X509Certificate2 x509Cert)
        {
            if (entityID == null || string.IsNullOrWhiteSpace(entityID.Id))
            {
                return;
            }

            var options = this.GetOrCreateAuthServicesOptions(orgConfigID);
            Kentor.AuthServices.IdentityProvider identityProvider;
            options.IdentityProviders.TryGetValue(entityID, out identityProvider);
            if (identityProvider != null)
            {
                options.IdentityProviders.Remove(entityID);
            }

            // A provider left from an earlier entity ID is dropped too, so only the configured one stays trusted.
            options.IdentityProviders.Clear();
            identityProvider = this.CreateIdentityProvider(entityID, singleSignOnServiceURI, x509Cert, options.SPOptions);
            options.IdentityProviders.Add(identityProvider);
        }

        /// <summary>
        /// A blank or whitespace ID returns the default options. Any other ID is looked up in
        /// ConfigOptions and, if absent, created and stored, so a second call with the same ID
        /// returns the same instance.
        /// </summary>
        public IOptions GetOrCreateAuthServicesOptions(string orgConfigID = null)
        {
            if (string.IsNullOrWhiteSpace(orgConfigID))
            {
                return this.AuthServicesMiddlewareOptions;
            }

            IOptions configOption;
            this.AuthServicesMiddlewareOptions.ConfigOptions.TryGetValue(orgConfigID, out configOption);

            if (configOption == null)
            {
                configOption = this.CreateAuthServicesOptions(orgConfigID);
                this.AuthServicesMiddlewareOptions.ConfigOptions.Add(orgConfigID, configOption);
            }

            return configOption;
        }

        /// <summary>
        /// For an unknown ID this first creates and registers a fresh options set, then clears it.
        /// </summary>
        public void RemoveAllIdentityProviders(string orgConfigID)
        {
            this.GetOrCreateAuthServicesOptions(orgConfigID).IdentityProviders.Clear();
        }

        private KentorAuthServicesAuthenticationOptions CreateAuthServicesOptions(string orgConfigID)
        {
            var serviceProviderOptions = this.CreateServiceProviderOptions(orgConfigID);
            // false keeps the options from being filled from the configuration file; everything
            // comes from the SPOptions built here. AuthenticationType is what ChallengeResult must
            // name to reach this middleware.
            var options = new KentorAuthServicesAuthenticationOptions(false) { SPOptions = serviceProviderOptions, AuthenticationType = AUTHENTICATION_TYPE };
            return options;
        }

        private Kentor.AuthServices.IdentityProvider CreateIdentityProvider(EntityId entityID, Uri singleSignOnServiceUri,
            X509Certificate2 x509Cert, SPOptions serviceProviderOptionsToLink)
        {
            // Unsolicited responses are accepted, so sign-ins started at the identity provider are
            // let through. Requests to it are sent with the HTTP redirect binding.
            var identityProvider = new Kentor.AuthServices.IdentityProvider(entityID, serviceProviderOptionsToLink)
            {

                AllowUnsolicitedAuthnResponse = true,
                Binding = Saml2BindingType.HttpRedirect,
                SingleSignOnServiceUrl = singleSignOnServiceUri
            };

            // Without a certificate the provider gets no configured signing key.
            if (x509Cert != null)
            {
                identityProvider.SigningKeys.AddConfiguredKey(x509Cert);
            }

            return identityProvider;
        }

        private SPOptions CreateServiceProviderOptions(string orgConfigID)
        {
            // The ID string is combined with AUTH_MODULE_PATH through UrlUtilities.UrlCombine to
            // form the entity ID.
            return this.CreateServiceProviderOptions(new EntityId(UrlUtilities.UrlCombine(orgConfigID, AUTH_MODULE_PATH)));
        }

        // OWIN startup needs to create the SPOptions from Web.Config as described here:
        // https://github.com/KentorIT/authservices/blob/master/doc/SAML2Config.md
        // so this supplies default options
        private SPOptions CreateServiceProviderOptions(EntityId entityID = null)
        {
            var constantBrandProvider = new ConstantBrandProvider();

            var brandProvider = constantBrandProvider;
            var saml = brandProvider.GetBrand().Saml;

            // Without an entity ID, the string overload is called with the brand's organisation
            // URL, which builds an ID and calls back here.
            if (entityID == null)
            {
                return this.CreateServiceProviderOptions(saml.OrganisationUrl);
            }

            var organisation = new Organization();
            organisation.Names.Add(new LocalizedName(saml.OrganisationName, System.Globalization.CultureInfo.InvariantCulture));
            organisation.DisplayNames.Add(new LocalizedName(saml.OrganisationName, System.Globalization.CultureInfo.InvariantCulture));
            organisation.Urls.Add(new LocalizedUri(new Uri(saml.OrganisationUrl), System.Globalization.CultureInfo.InvariantCulture));

            // While the constructor is still building the default options,
            // AuthServicesMiddlewareOptions is null, so the default SPOptions gets no logger.
            // Options created later copy the default options' logger, which is null unless
            // something has set it since.
            return new SPOptions
            {
                EntityId = entityID,
                ReturnUrl = new Uri(EXTERNAL_SIGN_IN_CALLBACK_RELATIVE_URI, UriKind.Relative),
                ModulePath = AUTH_MODULE_PATH,
                Organization = organisation,
                Logger = AuthServicesMiddlewareOptions?.SPOptions?.Logger
            };
        }

        #endregion Methods
    }
}
