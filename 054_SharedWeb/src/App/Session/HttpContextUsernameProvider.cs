/*
 * Resolves the username from the context captured at construction. It prefers the authenticated
 * identity's name and otherwise uses the user part of a Basic Authorization header. A null context
 * or identity yields null instead of throwing.
 */
using Shared.App.Session;
using Shared.Web.Extensions;
using System.Web;

namespace Shared.Web.App.Session
{
    public class HttpContextUsernameProvider : IUsernameProvider
    {
        public HttpContextUsernameProvider(IHttpContextAccessor httpContextAccessor)
        {
            // The context is read once here, so each Username call looks at this same captured
            // context.
            HttpContext = httpContextAccessor.HttpContext;
        }

        private HttpContextBase HttpContext { get; }


        public string Username => GetUsername(HttpContext);

        private static string GetUsername(HttpContextBase httpContext) {
            var username = httpContext?.User?.Identity?.Name;
            if (string.IsNullOrWhiteSpace(username) && httpContext != null && httpContext.Request.TryGetBasicAuthentication(out var authPair))
                username = authPair.Item1;
            return username;
        }
    }
}
