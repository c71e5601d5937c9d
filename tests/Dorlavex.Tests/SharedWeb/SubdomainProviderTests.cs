/*
 * Checks how HttpContextSubdomainProvider picks a subdomain from the URL of a hand-built request,
 * with the cloud flag given through ExplicitIsCloudy rather than detected.
 */
using System.IO;
using System.Web;
using Shared.App;
using Shared.App.Session;
using Shared.Web.App;
using Shared.Web.App.Session;
using Xunit;

namespace Dorlavex.Tests.SharedWeb
{
    public class SubdomainProviderTests
    {
        private class Accessor : IHttpContextAccessor
        {
            public HttpContextBase HttpContext { get; set; }
        }

        /// <summary>
        /// Wraps a System.Web HttpContext for the URL in HttpContextWrapper, so the accessor can
        /// expose it as HttpContextBase. The empty filename and query leave only the URL to matter.
        /// </summary>
        private static HttpContextSubdomainProvider For(string url, bool isCloudy) =>
            new HttpContextSubdomainProvider(
                new Accessor { HttpContext = new HttpContextWrapper(new HttpContext(new HttpRequest("", url, ""), new HttpResponse(new StringWriter()))) },
                new ExplicitIsCloudy(isCloudy));

        [Fact]
        public void On_the_cloud_the_first_label_of_the_host_is_the_subdomain_and_localhost_names_none()
        {
            Assert.Equal("acme", For("http://acme.example.com/Home", true).Subdomain.Value);
            Assert.Null(For("http://localhost/Home", false).Subdomain);
            // The same localhost host that gives null off the cloud throws on it, so a cloud
            // request with no subdomain is reported instead of passing as none.
            Assert.Throws<LocalhostCloudSubdomainException>(() => For("http://localhost:8080/Home", true).Subdomain);
        }
    }
}
