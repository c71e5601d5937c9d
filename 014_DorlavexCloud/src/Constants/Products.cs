namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// The Dorlavex solutions
    /// </summary>
    public enum Products
    {
        /// <summary>
        /// Main Analytics system
        /// </summary>
        Analytics = 0,

        /// <summary>
        /// Rebates / Claims Management
        /// </summary>
        Rebates,

        /// <summary>
        /// Client Relationship Management
        /// </summary>
        CRM,

        /// <summary>
        /// Budgeting and Forecasting (now known as Dorlavex Model Builder)
        /// </summary>
        BudgetingAndForecasting,

        /// <summary>
        /// Financial Statements Designer
        /// </summary>
        FinancialStatements
    }
}
