using System;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The oldest sync client version still supported: three minor releases back, with twelve
    /// minor releases to a major one.
    /// </summary>
    public class SyncClientVersionsTests
    {
        [Theory]
        [InlineData("12.6.15.0", "12.3.0.0")]
        [InlineData("12.4", "12.1.0.0")]
        [InlineData("12.3", "11.12.0.0")]
        [InlineData("13.1", "12.10.0.0")]
        public void Minimum_supported_version_is_three_minor_releases_back(string coreVersion, string expected)
        {
            Assert.Equal(new Version(expected), SyncClientVersionsController.GetMinSupportedVersion(coreVersion));
        }
    }
}
