/*
 * Chooses the SP options for a request on cloud hosting. If the subdomain is blank, is localhost,
 * or is not registered by any organisation, the default middleware SPOptions become the override
 * that Options returns, and the base per-organisation setup is skipped. Otherwise the base
 * configuration runs.
 */
using Shared.Web.Infrastructure;
using Shared.Web.Security.SSO.SAML;

namespace Shared.Web.Security
{
    public class CloudServiceProvider : SamlServiceProvider
    {
        public CloudServiceProvider(IAppContext appContext, string serverUrl) : base(appContext, serverUrl)
        { }

        public override void ConfigureOptionsForRequest()
        {
            var defaultOptionsOrganisation = AuthServicesOptionsManager.Instance.AuthServicesMiddlewareOptions;

            if (string.IsNullOrWhiteSpace(appContext.Subdomain) || (string)appContext.Subdomain == LOCAL_HOST)
            {
                this.optionsOverride = defaultOptionsOrganisation.SPOptions;
                return;
            }

            var doesSubdomainExist = appContext.CloudContext.Organisations.DoesSubdomainExist(appContext.Subdomain);
            if (!doesSubdomainExist)
            {
                this.optionsOverride = defaultOptionsOrganisation.SPOptions;
                return;
            }

            base.ConfigureOptionsForRequest();
        }
    }
}
