using System.Configuration;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// On cloud, the Budgeting and Forecasting app address comes from the server's appSettings
    /// ("BFAppBaseUrl"), not from a user-changeable setting. The value is null if the key is missing.
    /// </summary>
    public class Cloud_BudgetingAndForecastingSettingsRepository : IBudgetingAndForecastingSettingsRepository
    {
        public string AppBaseUrl => ConfigurationManager.AppSettings[Constants.SystemSettings.BudgetingAndForecasting.APP_BASE_URL];
    }
}
