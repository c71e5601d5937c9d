namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// The base address of the Budgeting and Forecasting app.
    /// </summary>
    public interface IBudgetingAndForecastingSettingsRepository
    {
        string AppBaseUrl { get; }
    }
}
