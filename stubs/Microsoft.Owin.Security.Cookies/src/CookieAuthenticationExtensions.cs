// Stand-in for Microsoft.Owin.Security.Cookies' UseCookieAuthentication. Plain: the middleware passes every request
// on and issues no cookie, so no request is signed in by it.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            return app.Use(typeof(CookieAuthenticationMiddleware), options ?? throw new ArgumentNullException(nameof(options)));
        }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationMiddleware : OwinMiddleware
    {
        public CookieAuthenticationMiddleware(OwinMiddleware next, CookieAuthenticationOptions options)
            : base(next)
        {
            Options = options;
        }

        public CookieAuthenticationOptions Options { get; }

        public override Task Invoke(IOwinContext context)
        {
            return Next.Invoke(context);
        }
    }
}
