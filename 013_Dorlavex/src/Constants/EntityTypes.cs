/*
 * Names the kinds of entity, such as dashboards, databases and worksheets, as PascalCase strings.
 */
namespace Dorlavex.Constants
{
    public static class EntityTypes
    {
        public const string ALERT = "Alert";
        public const string BUDGET_OR_FORECAST = "BudgetOrForecast";
        public const string DASHBOARD = "Dashboard";
        public const string DATABASE = "Database";
        public const string FAVOURITE = "Favourite";
        public const string ITEM = "Item";
        public const string WORKSHEET = "Worksheet";
    }
}
