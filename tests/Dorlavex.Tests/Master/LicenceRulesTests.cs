using Dorlavex.Master.Licencing;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The licence rules stay in force: a key that was not issued for the name and counts is refused,
    /// and a licence count can't be set below what is in use.
    /// </summary>
    public class LicenceRulesTests
    {
        private readonly LicenceHelper _helper = new LicenceHelper();

        [Theory]
        [InlineData("")]
        [InlineData("0000-0000-0000-0000-0000-0000-0000-0000-0000-0000")]
        [InlineData("not a key")]
        public void A_key_not_issued_for_the_licence_is_refused(string key)
        {
            Assert.False(_helper.IsLicenceKeyValid(key, "Acme", 10, viewerCount: 5, crmCount: 2));
        }

        [Theory]
        [InlineData(null, 3, "REQUIRED_IF_SETTING_LICENCE")]
        [InlineData("ten", 3, "MUST_BE_NUMERIC")]
        [InlineData("-1", 0, "MUST_NOT_BE_NEGATIVE")]
        [InlineData("2", 3, "INSUFFICIENT_LICENCE_COUNT:3")]
        [InlineData("3", 3, null)]
        public void The_full_user_count_must_cover_the_users_in_use(string target, int used, string expected)
        {
            Assert.Equal(expected, _helper.ValidateFullLicenceCountString(target, used));
        }

        [Fact]
        public void An_optional_count_may_be_left_empty_only_while_nothing_uses_it()
        {
            Assert.Null(_helper.ValidateCRMLicenceCountString("", 0));
            Assert.Equal("INSUFFICIENT_LICENCE_COUNT:1", _helper.ValidateViewerLicenceCountString(null, 1));
        }
    }
}
