/*
 * Checks the dictionary that a ProfileSettingsCollection flattens to. Each test builds a
 * collection from name/value pairs through Rights, calls ToDictionary and asserts on single keys.
 * The group keys ending in _Any appear only when aggregates are asked for.
 */
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Xunit;

namespace Dorlavex.Tests.MasterContexts
{
    /// <summary>
    /// A user's profile rights as ProfileSettingContext.GetAllForUser hands them out: the stored
    /// settings plus the "_Any" group rights the query screens check.
    /// </summary>
    public class ProfileRightsTests
    {
        /// <summary>
        /// Both user arguments get the same new User. Only the aggregate flag and the stored
        /// settings vary between tests.
        /// </summary>
        private static ProfileSettingsCollection Rights(bool includeAggregateSettings, params (string name, bool value)[] settings)
        {
            var user = new User();
            return new ProfileSettingsCollection(user, user,
                settings.Select(s => new ProfileSetting { Name = s.name, Value = s.value }), includeAggregateSettings);
        }

        /// <summary>
        /// Each row stores one mode right. A true Mode_CompanyTotal sets only the company group and
        /// a true Mode_Matrix sets only the non-company group. A false mode sets neither group, and
        /// Mode_Any is the OR of the two.
        /// </summary>
        [Theory]
        [InlineData("Mode_CompanyTotal", true, true, false)]
        [InlineData("Mode_Matrix", true, false, true)]
        [InlineData("Mode_Matrix", false, false, false)]
        public void Mode_groups_follow_their_modes(string mode, bool value, bool companyAny, bool nonCompanyAny)
        {
            var rights = Rights(true, (mode, value)).ToDictionary();

            Assert.Equal(companyAny, rights["Mode_Company_Any"]);
            Assert.Equal(nonCompanyAny, rights["Mode_NonCompany_Any"]);
            Assert.Equal(companyAny || nonCompanyAny, rights["Mode_Any"]);
        }

        [Fact]
        public void A_group_is_true_when_any_member_is_and_a_stored_right_keeps_its_value()
        {
            var rights = Rights(true, ("Export_PDF", false), ("Export_KML", true), ("Administration", false)).ToDictionary();

            Assert.True(rights["Export_Any"]);
            Assert.False(rights["Kind_Any"]);
            Assert.False(rights["Administration"]);
        }

        /// <summary>
        /// With the flag off, the keys are exactly the stored names (here Export_CSV alone), so no
        /// _Any key is added.
        /// </summary>
        [Fact]
        public void Without_aggregates_only_the_stored_rights_come_back()
        {
            var rights = Rights(false, ("Export_CSV", true)).ToDictionary();

            Assert.Equal(new[] { "Export_CSV" }, rights.Keys.ToArray());
        }
    }
}
