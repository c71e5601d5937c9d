/*
 * Creates ISamlServiceProvider instances, keeping their construction out of callers.
 */
namespace Shared.Web.Security.SSO.SAML
{
    public interface ISamlServiceProviderFactory
    {
        ISamlServiceProvider Create();
    }
}
