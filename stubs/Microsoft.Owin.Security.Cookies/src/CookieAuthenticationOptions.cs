// Stand-in for Microsoft.Owin.Security.Cookies' options, provider and redirect context.
using System;
using Microsoft.Owin.Infrastructure;

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions : AuthenticationOptions
    {
        public CookieAuthenticationOptions()
            : base(CookieAuthenticationDefaults.AuthenticationType)
        {
            ExpireTimeSpan = TimeSpan.FromDays(14);
            SlidingExpiration = true;
        }

        public string CookieName { get; set; }

        public PathString LoginPath { get; set; }

        public TimeSpan ExpireTimeSpan { get; set; }

        public bool SlidingExpiration { get; set; }

        public SameSiteMode? CookieSameSite { get; set; }

        public ICookieManager CookieManager { get; set; }

        public ICookieAuthenticationProvider Provider { get; set; } = new CookieAuthenticationProvider();
    }

    public static class CookieAuthenticationDefaults
    {
        public const string AuthenticationType = "Cookies";

        public const string CookiePrefix = ".AspNet.";
    }

    public interface ICookieAuthenticationProvider
    {
        void ApplyRedirect(CookieApplyRedirectContext context);
    }

    public class CookieAuthenticationProvider : ICookieAuthenticationProvider
    {
        public CookieAuthenticationProvider()
        {
            // Katana's default answers an AJAX request (X-Requested-With: XMLHttpRequest) with an
            // X-Responded-JSON header instead of redirecting; this stub always redirects.
            OnApplyRedirect = context => context.Response.Redirect(context.RedirectUri);
        }

        public Action<CookieApplyRedirectContext> OnApplyRedirect { get; set; }

        public virtual void ApplyRedirect(CookieApplyRedirectContext context)
        {
            OnApplyRedirect(context);
        }
    }

    public class CookieApplyRedirectContext
    {
        public CookieApplyRedirectContext(IOwinContext context, CookieAuthenticationOptions options, string redirectUri)
        {
            OwinContext = context;
            Options = options;
            RedirectUri = redirectUri;
        }

        public IOwinContext OwinContext { get; }

        public IOwinRequest Request => OwinContext.Request;

        public IOwinResponse Response => OwinContext.Response;

        public CookieAuthenticationOptions Options { get; }

        public string RedirectUri { get; set; }
    }
}
