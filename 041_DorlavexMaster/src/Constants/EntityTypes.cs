namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the string values of the supported specifiable entity types.
    /// </summary>
    public static class EntityTypes
    {
        /// <summary>
        /// Entity type names that can be specified.
        /// </summary>
        public const string ALERT = "Alert";
        public const string BUDGET_OR_FORECAST = "BudgetOrForecast";
        public const string DASHBOARD = "Dashboard";
        public const string DATABASE = "Database";
        public const string FAVOURITE = "Favourite";
        public const string ITEM = "Item";
        public const string WORKSHEET = "Worksheet";
    }
}
