/*
 * Checks the list of setting names any user may read: feature flags and the exchange rate config
 * are in it, the SMTP password and licence key are not, and matching is case-sensitive.
 */
using Dorlavex.Master.Security;
using System.Linq;
using Xunit;

namespace Dorlavex.Tests.Master
{
    public class SettingVisibilityTests
    {
        [Theory]
        [InlineData("Feature_FSApp", true)]
        [InlineData("ExchangeRatesSyncConfig", true)]
        [InlineData("SMTPPassword", false)]
        [InlineData("LicenceKey", false)]
        [InlineData("feature_fsapp", false)]
        public void Only_feature_flags_and_the_exchange_rate_config_are_readable_by_any_user(string name, bool allowed)
        {
            Assert.Equal(allowed, new SettingVisibilityController().AllowedNames.Contains(name));
        }
    }
}
