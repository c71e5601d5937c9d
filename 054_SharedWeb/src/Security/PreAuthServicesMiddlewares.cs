/*
 * OWIN middleware that prepares the per-request SAML environment for requests under the auth
 * services module path, before later middleware handles them. Requests with no SAML roles, or
 * outside that path, pass straight through. Any exception thrown during setup is discarded, and
 * the request still continues.
 */
using Microsoft.Owin;
using System.Threading.Tasks;

namespace Shared.Web.Security
{
    public class PreAuthServicesMiddlewares : OwinMiddleware
    {
        public PreAuthServicesMiddlewares(OwinMiddleware next) : base(next)
        {
        }

        public override Task Invoke(IOwinContext context)
        {
            var rolesManager = PerRequestSAMLRolesManager.GetOrCreate();
            if (rolesManager == null || !rolesManager.SAMLRolesAvailable)
            {
                return Next.Invoke(context);
            }

            try
            {
                var authServicesModulePath = new PathString(AuthServicesOptionsManager.AUTH_MODULE_PATH);
                PathString remainder;
                if (context.Request.Path.StartsWithSegments(authServicesModulePath, out remainder))
                {
                    rolesManager.SetUpAuthEnvironment();
                }
            }
            catch
            {
            }

            return Next.Invoke(context);
        }
    }
}
