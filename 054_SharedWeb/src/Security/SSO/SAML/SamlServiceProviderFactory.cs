/*
 * Returns the service provider held by the current request's SAML roles manager.
 */
using Shared.Web.Security;

namespace Shared.Web.Security.SSO.SAML
{
    public class SamlServiceProviderFactory : ISamlServiceProviderFactory
    {
        public ISamlServiceProvider Create() => PerRequestSAMLRolesManager.GetOrCreate().ServiceProvider;
    }
}
