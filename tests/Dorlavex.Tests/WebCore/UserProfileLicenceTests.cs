/*
 * Checks how a user's profile reads once passed through the licence flags: GetProfileOrDefault
 * turns the two module settings off unless the matching flag is passed, and keeps other settings
 * as stored. It also checks that a user with no profile gets a default one, and that a setting
 * stored twice reads as its first entry. Each test builds its own user through UserWithSettings,
 * so no test shares state with another.
 */
using Dorlavex.Models.Master;
using Xunit;

namespace Dorlavex.Tests.WebCore
{
    /// <summary>
    /// A user's profile as read through the licence flags: module settings stay off unless their
    /// licence flag is passed.
    /// </summary>
    public class UserProfileLicenceTests
    {
        private static User UserWithSettings()
        {
            // Every setting is stored as true, so any false read later comes from the licence
            // flags and not from the stored data.
            var user = new User { DorlavexLicence = "Full", Profile = new Profile() };
            user.Profile["FinancialStatementsDesign"] = true;
            user.Profile["BudgetingAndForecastingEdit"] = true;
            user.Profile["ManageDashboards"] = true;
            return user;
        }

#pragma warning disable CS0618 // GetProfileOrDefault is marked obsolete in the first commit
        [Fact]
        public void Without_licence_flags_module_settings_are_off_and_others_kept()
        {
            var profile = UserWithSettings().GetProfileOrDefault();

            Assert.False(profile["FinancialStatementsDesign"]);
            Assert.False(profile["BudgetingAndForecastingEdit"]);
            Assert.True(profile.ManageDashboards);
        }

        [Theory]
        [InlineData(true, false, true, false)]
        [InlineData(false, true, false, true)]
        public void Each_licence_flag_opens_only_its_own_module(bool fs, bool bf, bool fsSetting, bool bfSetting)
        {
            var profile = UserWithSettings().GetProfileOrDefault(fs, bf);

            Assert.Equal(fsSetting, profile["FinancialStatementsDesign"]);
            Assert.Equal(bfSetting, profile["BudgetingAndForecastingEdit"]);
        }

        [Fact]
        public void A_user_without_a_profile_gets_a_default_one()
        {
            Assert.False(new User().GetProfileOrDefault().Administration);
        }
#pragma warning restore CS0618

        [Fact]
        public void A_setting_stored_twice_reads_as_its_first_value()
        {
            var profile = new Profile();
            profile.ProfileSettings.Add(new ProfileSetting { Name = "ManageDashboards", Value = true });
            profile.ProfileSettings.Add(new ProfileSetting { Name = "ManageDashboards", Value = false });

            // Both the ManageDashboards property and the Settings lookup read true, which is the
            // first stored value, not the last one (false).
            Assert.True(profile.ManageDashboards);
            Assert.True(profile.Settings["ManageDashboards"]);
        }
    }
}
