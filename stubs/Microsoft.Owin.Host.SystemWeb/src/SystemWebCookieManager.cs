// Stand-in for Microsoft.Owin.Host.SystemWeb.SystemWebCookieManager: reads, writes and deletes cookies through System.Web.
using System.Web;
using Microsoft.Owin.Infrastructure;

namespace Microsoft.Owin.Host.SystemWeb
{
    public class SystemWebCookieManager : ICookieManager
    {
        public string GetRequestCookie(IOwinContext context, string key)
        {
            var httpContext = context.Get<HttpContextBase>("System.Web.HttpContextBase");
            return httpContext?.Request.Cookies[key]?.Value;
        }

        public void AppendResponseCookie(IOwinContext context, string key, string value, CookieOptions options)
        {
            var httpContext = context.Get<HttpContextBase>("System.Web.HttpContextBase");
            var cookie = new HttpCookie(key, value)
            {
                Path = options?.Path ?? "/",
                Domain = options?.Domain,
                Secure = options?.Secure ?? false,
                HttpOnly = options?.HttpOnly ?? false
            };
            if (options?.Expires != null)
            {
                cookie.Expires = options.Expires.Value;
            }
            // Without an HttpContextBase in the context, this stub writes no cookie, whereas
            // Katana's SystemWebCookieManager falls back to its header-based CookieManager.
            httpContext?.Response.Cookies.Add(cookie);
        }

        public void DeleteCookie(IOwinContext context, string key, CookieOptions options)
        {
            var httpContext = context.Get<HttpContextBase>("System.Web.HttpContextBase");
            httpContext?.Response.Cookies.Add(new HttpCookie(key, string.Empty)
            {
                Path = options?.Path ?? "/",
                Domain = options?.Domain,
                Expires = System.DateTime.UtcNow.AddYears(-1)
            });
        }
    }
}
