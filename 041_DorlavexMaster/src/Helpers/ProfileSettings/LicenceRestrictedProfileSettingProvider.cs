/*
 * Decides whether a profile setting stays on for a user, given the user's and the organisation's
 * licences. A setting that is already off stays off. One that is on is turned off when the licence
 * its name belongs to is missing, and names are matched by prefix, such as CRM or Rebates. The two
 * organisation module licences are read lazily, at most once per provider.
 */
using System;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.LicenceRequestValidation;

namespace Dorlavex.Master.Helpers.ProfileSettings
{
    public class LicenceRestrictedProfileSettingProvider : ILicenceRestrictedProfileSettingProvider
    {
        public LicenceRestrictedProfileSettingProvider(
            ILicenceSettingContext licenceSettingContext)
        {
            // The settings are not read until a check needs them. After that first read, later
            // changes in the settings context are not seen by this provider.
            BudgetingAndForecastingLicence = new Lazy<bool>(() => licenceSettingContext.Licence_Budgeting_And_Forecasting);
            FinancialStatementsLicence = new Lazy<bool>(() => licenceSettingContext.Licence_Financial_Statements);
        }

        [Obsolete("Inject instead")]
        public LicenceRestrictedProfileSettingProvider(bool financialStatementsLicence, bool budgetingAndForecastingLicence)
        {
            FinancialStatementsLicence = new Lazy<bool>(() => financialStatementsLicence);
            BudgetingAndForecastingLicence = new Lazy<bool>(() => budgetingAndForecastingLicence);
        }

        private Lazy<bool> BudgetingAndForecastingLicence { get; }
        private Lazy<bool> FinancialStatementsLicence { get; }

        public bool GetTransformedValue(ILicencedUser user, string name, bool baseValue)
        {
            if (!baseValue)
            {
                return baseValue;
            }

            // A user with no Dorlavex licence keeps only CRM and Rebates settings on, and those
            // are then checked against their own licences below. For example,
            // "FinancialStatementsX" returns false for licence None.
            if (user.DorlavexLicence == "None" &&
                name != "DorlavexCRM" && !name.StartsWith("CRM", StringComparison.OrdinalIgnoreCase) &&
                name != "DorlavexRebates" && !name.StartsWith("Rebates", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The CRM prefix ignores case here, so "crmNotes" is covered as well.
            if (!user.CRMLicence && (name == "DorlavexCRM" || name.StartsWith("CRM", StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            // The module prefixes come from the enum member names and are matched
            // case-sensitively.
            if (!FinancialStatementsLicence.Value && name.StartsWith(nameof(Licencing.Modules.FinancialStatements), StringComparison.Ordinal))
            {
                return false;
            }

            if (!BudgetingAndForecastingLicence.Value && name.StartsWith(nameof(Licencing.Modules.BudgetingAndForecasting), StringComparison.Ordinal))
            {
                return false;
            }

            // Here the Rebates prefix is matched case-sensitively, so a name such as "rebatesX" is
            // not turned off by this check.
            if (!user.RebatesLicence && (name == "DorlavexRebates" || name.StartsWith("Rebates", StringComparison.Ordinal)))
            {
                return false;
            }

            return baseValue;
        }
    }
}
