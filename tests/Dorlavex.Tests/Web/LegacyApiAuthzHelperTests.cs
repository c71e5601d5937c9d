using Dorlavex.Controllers.API;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The authorisation gate of the legacy API endpoints: a refused caller is always
    /// logged, and only turned away while the LegacyApiAuthN feature flag is on.
    /// </summary>
#pragma warning disable CS0618 // the helper is marked obsolete by the code itself
    public class LegacyApiAuthzHelperTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_refused_caller_is_logged_and_stopped_only_when_the_flag_is_on(bool featureFlagEnabled)
        {
            var logged = 0;
            void Call() => LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
                authzAction: () => throw new NotAuthorisedException(),
                logUnauthorisedCaller: () => logged++,
                featureFlagEnabled);

            if (featureFlagEnabled)
                Assert.Throws<NotAuthorisedException>(Call);
            else
                Call();

            Assert.Equal(1, logged);
        }

        [Fact]
        public void An_authorised_caller_passes_without_a_log()
        {
            var logged = 0;

            LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(() => { }, () => logged++, true);

            Assert.Equal(0, logged);
        }
    }
#pragma warning restore CS0618
}
