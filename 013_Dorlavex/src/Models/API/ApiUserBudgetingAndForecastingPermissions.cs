/*
 * Two flags: access to budgeting and forecasting, and the right to manage budgets and forecasts.
 */
namespace Dorlavex.Models.API
{
    public class ApiUserBudgetingAndForecastingPermissions
    {
        public bool CanManageBudgetsAndForecasts { get; set; }

        public bool HasAccess { get; set; }
    }
}
