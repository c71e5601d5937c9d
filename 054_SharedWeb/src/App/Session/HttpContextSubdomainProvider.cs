using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;
using System;
using System.Web;

namespace Shared.Web.App.Session
{
    public class HttpContextSubdomainProvider : AbstractSubdomainProvider
    {
        private Subdomain _subdomain;

        public HttpContextSubdomainProvider(IHttpContextAccessor httpContextAccessor, IIsCloudy isCloudy)
            : base(isCloudy)
        {
            HttpContextAccessor = httpContextAccessor;
        }

        public override Subdomain Subdomain
        {
            get
            {
                // The value is cached per instance. A null result is not cached, so it is
                // recomputed on each access. Off cloud, or without a request, the result is always
                // null.
                if (_subdomain == null)
                {
                    base.Subdomain = IsCloudy.Is && HttpContextAccessor.HttpContext != null ? Subdomain.Create(GetSubdomain(HttpContextAccessor.HttpContext)) : null;
                    _subdomain = base.Subdomain;
                }
                return _subdomain;
            }
        }

        private IHttpContextAccessor HttpContextAccessor { get; }

        private static string GetSubdomain(HttpContextBase httpContext)
        {
            var hostHeader = httpContext.Request.Headers["Host"];

            if (!string.IsNullOrEmpty(hostHeader))
            {
                hostHeader = GetHostFromHostHeader(hostHeader);
            }
            else
            {
                hostHeader = httpContext.Request.Url.Host;
            }

            // Takes the first dot-separated label. For example, "acme.example.com" gives "acme".
            var subdomain = hostHeader.Split('.')[0];

            // A cloud install reached as localhost has no organisation's subdomain to go by.
            if (string.Equals(subdomain, "localhost", StringComparison.OrdinalIgnoreCase))
                throw new LocalhostCloudSubdomainException("The cloud application was reached as localhost, which names no organisation: open it through the organisation's subdomain.");

            return subdomain;
        }

        private static string GetHostFromHostHeader(string hostHeader)
        {
            // Workaround for attackers being able to inject headers into the forwarded http request. This means we could arrive to this point with the value
            // of the host header for example as "LocalHost/cloud/forward-test.xx.inner:80"
            // We only want the host of localhost to this method so strip away the rest
            if (hostHeader.IndexOf(":", StringComparison.Ordinal) > 0)
            {
                return hostHeader.Substring(0, hostHeader.IndexOf(":", StringComparison.Ordinal));
            }

            return hostHeader;
        }
    }
}
