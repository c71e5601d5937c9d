/*
 * Builds a signed-in user from a username, a licence and a profile of enabled settings. It maps
 * that user to a requestor with both licence-restricted features turned off. The tests check which
 * profile settings and administration areas the requestor may use.
 */
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.ProfileSettings;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.MasterRestrictions
{
    /// <summary>
    /// AuthorisationRequestor (as EFUserToAuthorisationRequestorMapper makes it): whether the signed-in user may use a profile setting or administer an
    /// area (super user, Partner licence, profile settings, licence modules).
    /// </summary>
    public class AuthorisationRequestorTests
    {
        private static IAuthorisationRequestor For(string username, string licence, params string[] profileSettings)
        {
            var profile = new Profile();
            foreach (var name in profileSettings)
                profile.ProfileSettings.Add(new ProfileSetting { Name = name, Value = true });
            var user = new EFUser { Username = username, DorlavexLicence = licence, Profile = profile };
            return new EFUserToAuthorisationRequestorMapper(
                new LicenceRestrictedProfileSettingProvider(financialStatementsLicence: false, budgetingAndForecastingLicence: false)).Map(user);
        }

        /// <summary>
        /// Name matching ignores case, because lowercase administration_users grants
        /// Administration_Users. With a Full licence, holding Administration_Settings or asking for
        /// privilege escalation is refused. A Partner licence grants both with no settings at all,
        /// and a None licence refuses even a setting the user holds.
        /// </summary>
        [Theory]
        [InlineData("jsmith", "Full", "administration_users", "Administration_Users", true)]
        [InlineData("jsmith", "Full", "", "Administration_Users", false)]
        [InlineData("dorlavex", "Full", "", "Administration_Users", true)]
        [InlineData("jsmith", "Partner", "", "Administration_Settings", true)]
        [InlineData("jsmith", "Full", "Administration_Settings", "Administration_Settings", false)]
        [InlineData("jsmith", "Partner", "", "Administration_AllowPrivilegeEscalationViaProfiles", true)]
        [InlineData("jsmith", "Full", "", "Administration_AllowPrivilegeEscalationViaProfiles", false)]
        [InlineData("dorlavex", "Full", "", "FinancialStatements_Design", false)]
        [InlineData("jsmith", "None", "Administration_Users", "Administration_Users", false)]
        public void Profile_setting_authorisation(string username, string licence, string setting, string asked, bool expected)
        {
            // Splitting an empty string gives one empty entry, and the filter drops it, so the
            // user has no settings.
            var requestor = For(username, licence, setting.Split(',').Where(s => s != "").ToArray());

            Assert.Equal(expected, requestor.IsAuthorised(asked));
            // Authorise is checked only for the refused cases, where it must throw
            // NotAuthorisedException.
            if (!expected)
                Assert.Throws<NotAuthorisedException>(() => requestor.Authorise(asked));
        }

        /// <summary>
        /// An ordinary user needs both Administration and Administration_Users to administer Users,
        /// and either one alone is refused; the second username needs neither.
        /// </summary>
        [Theory]
        [InlineData("jsmith", "Administration,Administration_Users", true)]
        [InlineData("jsmith", "Administration_Users", false)]
        [InlineData("jsmith", "Administration", false)]
        [InlineData("dorlavex", "", true)]
        public void Administering_an_area_needs_administration_and_the_area_setting(string username, string settings, bool expected)
        {
            var requestor = For(username, "Full", settings.Split(',').Where(s => s != "").ToArray());

            Assert.Equal(expected, requestor.CanAdminister("Users"));
        }
    }
}
