/*
 * Holds the HttpContextBase given at construction and exposes it unchanged through
 * IHttpContextAccessor.
 */
using System.Web;

namespace Shared.Web.App
{
    public class HttpContextAccessor : IHttpContextAccessor
    {
        public HttpContextAccessor(HttpContextBase httpContext)
        {
            HttpContext = httpContext;
        }

        public HttpContextBase HttpContext { get; }
    }
}
