using System;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The web application carries the product's version (Directory.Build.props): the version the
    /// pages and the version endpoint show, and the base of the oldest supported sync client.
    /// </summary>
    public class ProductVersionTests
    {
        [Fact]
        public void The_web_application_reports_the_product_version()
        {
            Assert.Equal("12.6.0.0", AssemblyVersion.versionString);
            Assert.Equal(new Version(12, 3, 0, 0), SyncClientVersionsController.GetMinSupportedVersion(typeof(SyncClientVersionsController).Assembly.GetName().Version.ToString()));
        }
    }
}
