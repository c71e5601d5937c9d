// Stand-in for System.Net.Http.OwinHttpRequestMessageExtensions.GetOwinContext: the OWIN context set on a Web API
// request, else (web-hosted Web API) the OWIN environment that the System.Web host keeps for the same request;
// null when there is neither.
using System.Collections.Generic;
using System.Web;
using Microsoft.Owin;

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        private const string OwinContextKey = "MS_OwinContext";
        private const string OwinEnvironmentKey = "MS_OwinEnvironment";
        private const string HttpContextKey = "MS_HttpContext";

        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (request.Properties.TryGetValue(OwinContextKey, out var context) && context is IOwinContext owinContext)
            {
                return owinContext;
            }
            if (request.Properties.TryGetValue(OwinEnvironmentKey, out var environment) && environment is IDictionary<string, object> owinEnvironment)
            {
                return new OwinContext(owinEnvironment);
            }
            if (request.Properties.TryGetValue(HttpContextKey, out var httpContext)
                && httpContext is HttpContextBase httpContextBase
                && httpContextBase.Items["owin.Environment"] is IDictionary<string, object> hostEnvironment)
            {
                return new OwinContext(hostEnvironment);
            }
            return null;
        }
    }
}
