/*
 * Keeps one SAML roles manager per HTTP request, stored in the OWIN environment dictionary. Each
 * manager pairs a service provider with an identity provider, both built from the request's app
 * context. GetOrCreate finds or creates the manager. SetUpAuthEnvironment then configures the
 * service provider's options and writes the organisation identifier and the identity provider's
 * entity ID into the environment for the sign-in handling that follows. It also registers or
 * removes the identity provider in the shared options manager.
 */
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Shared.Security.Signing;
using Shared.Web.Infrastructure;
using System;
using System.Collections.Generic;
using System.IdentityModel.Metadata;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Shared.Web.Security.SSO.SAML;

namespace Shared.Web.Security
{
    public class PerRequestSAMLRolesManager
    {
        #region "Member Fields"

        private const string ENVIRONMENT_KEY = "SAMLRolesManager";

        // member fields
        private IAppContext appContext;

        private IOwinContext owinContext;

        #endregion "Member Fields"

        #region "Properties"

        public IdentityProvider IdentityProvider { get; private set; }

        public bool SAMLRolesAvailable
        {
            get
            {
                // Both providers stay null when the OWIN context had no IAppContext, because the
                // constructor returns early. SetUpAuthEnvironment needs this property to be true.
                return this.ServiceProvider != null && this.IdentityProvider != null;
            }
        }

        public SamlServiceProvider ServiceProvider { get; private set; }

        #endregion "Properties"

        #region "Methods"

        public static PerRequestSAMLRolesManager GetOrCreate()
        {
            var httpContext = HttpContext.Current;
            if (httpContext == null)
            {
                // Outside a request there is no current context, so callers get null.
                return null;
            }

            var owinContext = httpContext.GetOwinContext();
            object obj;
            owinContext.Environment.TryGetValue(ENVIRONMENT_KEY, out obj);
            var rolesManager = obj as PerRequestSAMLRolesManager;

            // The first call in a request creates and stores the manager. Later calls in the same
            // request get the same instance, so settings loaded once are shared between them.
            if (rolesManager == null)
            {
                rolesManager = new PerRequestSAMLRolesManager(httpContext);
                owinContext.Environment[ENVIRONMENT_KEY] = rolesManager;
            }
            return rolesManager;
        }

        public void SetUpAuthEnvironment()
        {
            // Runs first so that the service provider's options, or its override, are in place
            // before the identity provider is registered against the same organisation identifier.
            this.ServiceProvider.ConfigureOptionsForRequest();

            this.owinContext.Environment[AuthServicesOptionsManager.ENVIRONMENT_CONFIG_ID_KEY] = ServiceProvider.OrganisationConfigurationIdentifier; // single-use: choose the connection to do authentication against!

            // When the SAML settings are disabled or incomplete, all identity providers are
            // removed, so the organisation has none left to sign in against.
            if (this.IdentityProvider.IsConfigured == false)
            {
                AuthServicesOptionsManager.Instance.RemoveAllIdentityProviders(this.ServiceProvider.OrganisationConfigurationIdentifier);
                return;
            }

            var entityID = new EntityId(this.IdentityProvider.EntityID);
            // Throws if the stored URL is not an absolute URI; the middleware discards such
            // exceptions.
            var singleSignOnServiceURI = new Uri(this.IdentityProvider.SSOServiceUrl);
            // An empty certificate setting registers the identity provider with a null
            // certificate.
            var x509Cert = string.IsNullOrEmpty(this.IdentityProvider.X509Cert) ? null : new PEMEncodedX509Cert(this.IdentityProvider.X509Cert).X509Cert;

            this.owinContext.Environment[
                AuthServicesOptionsManager.ENVIRONMENT_IDP_KEY] = entityID; // environment input to sign in call
            AuthServicesOptionsManager.Instance.AddOrReplaceIdentityProvider(this.ServiceProvider.OrganisationConfigurationIdentifier, entityID, singleSignOnServiceURI, x509Cert);
        }

        private PerRequestSAMLRolesManager(HttpContext httpContext)
        {
            this.owinContext = httpContext.GetOwinContext();
            var appContext = owinContext.Get<IAppContext>();
            if (appContext == null)
            {
                return;
            }

            this.appContext = appContext;

            var siteUrl = httpContext.Request.Url.GetLeftPart(UriPartial.Authority).TrimEnd('/');

            this.InitServiceProvider(appContext.IsOnCloud, siteUrl);

            this.InitIdentityProvider();
        }

        private void InitIdentityProvider()
        {
            this.IdentityProvider = new IdentityProvider(appContext);
        }

        private void InitServiceProvider(bool isCloud, string requestedServerUrl)
        {
            if (isCloud)
            {
                ServiceProvider = new CloudServiceProvider(appContext, requestedServerUrl);
            }
            else
            {
                ServiceProvider = new SamlServiceProvider(appContext, requestedServerUrl);
            }
        }

        #endregion "Methods"
    }
}
