using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// On premise, the Budgeting and Forecasting app address is the global setting "BFAppBaseUrl".
    /// </summary>
    public class BudgetingAndForecastingSettingsRepository : IBudgetingAndForecastingSettingsRepository
    {
        public BudgetingAndForecastingSettingsRepository(IBaseSettingContext baseSettingContext)
        {
            BaseSettingContext = baseSettingContext;
        }
        private IBaseSettingContext BaseSettingContext { get; }

        public string AppBaseUrl => BaseSettingContext.GetGlobalSettingValueOrDefault(Constants.SystemSettings.BudgetingAndForecasting.APP_BASE_URL);
    }
}
