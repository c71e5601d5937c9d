/*
 * Immutable licence record; the viewer, CRM and rebates counts are nullable, unlike the required
 * main licence count.
 */
namespace Dorlavex.Controllers.API
{
    public record LicenceConfigurationGetSettings(
    string Name,
                 string Key,
                 int NumberOfDorlavexLicences,
                 int? NumberOfViewerLicences,
                 int? NumberOfCrmLicences,
                 int? NumberOfRebatesLicences,
                 bool HasFinancialStatementsLicence,
                 bool HasBudgetsAndForecastsLicence);
}
