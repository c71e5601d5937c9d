/*
 * Exposes the SAML identity provider settings held in system settings for the current app context.
 * All six values are loaded together the first time any string property is read, and they are
 * reused for the life of the object. IsConfigured requires an entity ID, a sign-on URL and the
 * enabled flag. EnhancedSamlSecurity adds its own flag on top of that.
 */
using Shared.Web.Infrastructure;

namespace Shared.Web.Security
{
    public class IdentityProvider
    {
        private IAppContext appContext;
        private bool samlEnabled = false;
        private bool enhancedSamlSecurity = false;
        private string displayName;
        private string entityID;
        private string ssoUrl;
        private string x509Cert;
        private bool retrievalAttempted = false;

        public IdentityProvider(IAppContext appContext)
        {
            this.appContext = appContext;
        }

        public string DisplayName
        {
            get
            {
                this.RetrieveSettingsIfNotDone();
                return this.displayName;
            }
        }

        public string EntityID
        {
            get
            {
                this.RetrieveSettingsIfNotDone();
                return this.entityID;
            }
        }

        public string SSOServiceUrl
        {
            get
            {
                this.RetrieveSettingsIfNotDone();
                return this.ssoUrl;
            }
        }

        public string X509Cert
        {
            get
            {
                this.RetrieveSettingsIfNotDone();
                return this.x509Cert;
            }
        }

        public bool IsConfigured
        {
            get
            {
                // The string getters trigger loading before samlEnabled is read. Because && stops
                // early, a blank EntityID returns false without reading the flag.
                return !(string.IsNullOrWhiteSpace(this.EntityID)) &&
                    !(string.IsNullOrWhiteSpace(this.SSOServiceUrl)) &&
                    this.samlEnabled;
            }
        }

        public bool EnhancedSamlSecurity
        {
            get
            {
                // The flag is read only after IsConfigured has triggered loading, and a true flag
                // on its own never makes this true.
                return IsConfigured && enhancedSamlSecurity;
            }
        }

        private void RetrieveSettingsIfNotDone()
        {
            if (this.retrievalAttempted)
            {
                return;
            }

            // The flag is set before the reads, so if a repository read throws, later calls do not
            // retry and return whatever fields were already filled.
            this.retrievalAttempted = true;

            this.samlEnabled = this.appContext.Master.SystemSettingsRepository.SAML_Enabled;
            this.enhancedSamlSecurity = this.appContext.Master.SystemSettingsRepository.Enhanced_Saml_Security;
            this.displayName = this.appContext.Master.SystemSettingsRepository.SAML_IDP_Display_Name;
            this.entityID = this.appContext.Master.SystemSettingsRepository.SAML_IDP_Entity_ID;
            this.ssoUrl = this.appContext.Master.SystemSettingsRepository.SAML_IDP_Single_Sign_On_Service_Url;
            this.x509Cert = this.appContext.Master.SystemSettingsRepository.SAML_IDP_X509_Certificate;
        }
    }
}
