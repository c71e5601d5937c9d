/*
 * Calls GetTransformedValue with a granted or withheld value and checks that user licences and
 * organisation modules can turn a setting off but never on. The user cases show that a Dorlavex
 * licence of "None" turns off Dashboards while leaving CRM and rebates settings on. They also show
 * that CRM settings are matched whether written "CRM_" or "crm_" when the CRM licence is off. The
 * module cases turn off financial-statement and budgeting settings when their module is off.
 */
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Helpers.ProfileSettings;
using Xunit;

namespace Dorlavex.Tests.Master.Helpers
{
    /// <summary>
    /// A profile setting granted to a user is switched off when the user's or the organisation's
    /// licence does not cover it; it is never switched on.
    /// </summary>
    public class LicenceRestrictedProfileSettingTests
    {
        private class User : ILicencedUser
        {
            /// <summary>
            /// The defaults grant every licence, so each case withdraws only the one it names.
            /// </summary>
            public string DorlavexLicence { get; set; } = "Full";
            public bool CRMLicence { get; set; } = true;
            public bool RebatesLicence { get; set; } = true;
            public bool IsTemplate { get; set; }
        }

#pragma warning disable CS0618 // the bool constructor stands in for the organisation's licence settings
        /// <summary>
        /// Both modules are on unless a case turns one off.
        /// </summary>
        private static LicenceRestrictedProfileSettingProvider Provider(bool financialStatements = true, bool budgeting = true)
            => new LicenceRestrictedProfileSettingProvider(financialStatements, budgeting);
#pragma warning restore CS0618

        [Theory]
        [InlineData("Full", true, true, "Dashboards", true)]
        [InlineData("None", true, true, "Dashboards", false)]
        [InlineData("None", true, true, "CRM_CreateAccount", true)]
        [InlineData("None", true, true, "DorlavexRebates", true)]
        [InlineData("Full", false, true, "DorlavexCRM", false)]
        [InlineData("Full", false, true, "crm_DeleteAccount", false)]
        [InlineData("Full", true, false, "DorlavexRebates", false)]
        [InlineData("Full", true, false, "Rebates_Edit", false)]
        public void User_licences_narrow_the_setting(string dorlavexLicence, bool crm, bool rebates, string name, bool expected)
        {
            var user = new User { DorlavexLicence = dorlavexLicence, CRMLicence = crm, RebatesLicence = rebates };

            // The value passed in is true, so a false result means a licence narrowed it.
            Assert.Equal(expected, Provider().GetTransformedValue(user, name, true));
        }

        [Theory]
        [InlineData(false, true, "FinancialStatements_ManageCustomStatements", false)]
        [InlineData(true, false, "BudgetingAndForecasting", false)]
        [InlineData(true, false, "BudgetingAndForecasting_ManageBudgetsAndForecasts", false)]
        [InlineData(false, false, "Dashboards", true)]
        public void Organisation_modules_narrow_the_setting(bool financialStatements, bool budgeting, string name, bool expected)
        {
            // A default user holds every licence, so only the module flags decide; Dashboards
            // stays on even with both modules off.
            Assert.Equal(expected, Provider(financialStatements, budgeting).GetTransformedValue(new User(), name, true));
        }

        [Fact]
        public void A_setting_that_is_off_stays_off()
        {
            // A false input comes back false even with every licence and module granted.
            Assert.False(Provider().GetTransformedValue(new User(), "Dashboards", false));
        }
    }
}
