/*
 * Immutable pair of CRM account and dashboard URLs, compared by value as a record.
 */
namespace Dorlavex.Controllers.API
{
    public record CrmConfigurationGetSettings(
        string AccountUrl,
        string DashboardUrl);
}
