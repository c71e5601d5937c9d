using Shared.Web.Security;
using Xunit;

namespace Dorlavex.Tests.SharedWeb
{
    public class SamlOptionsTests
    {
        [Fact]
        public void The_SAML_service_provider_options_are_built_at_start_under_this_runtime()
        {
            // Reading Instance builds the options; entity id and organization names must already
            // be filled in.
            var options = AuthServicesOptionsManager.Instance.AuthServicesMiddlewareOptions;

            Assert.NotNull(options.SPOptions.EntityId);
            Assert.NotEmpty(options.SPOptions.Organization.Names);
        }
    }
}
