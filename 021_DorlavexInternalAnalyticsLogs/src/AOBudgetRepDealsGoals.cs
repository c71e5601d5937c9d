/*
 * Wraps one sales rep deals goal row as an AO_BUDGET_REP_DEALS_GOALS log entry with the fixed
 * Source label. The caller supplies the values either as a finished structure or as seven optional
 * strings, and PayloadToString passes the stored structure to MetricsLogger.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AOBudgetRepDealsGoals : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.AO_BUDGET_REP_DEALS_GOALS;
        public static string Source = "Excel";
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        /// <summary>
        /// Stores the caller's instance by reference with no null check, so a null argument gives a
        /// null LogStructure, which PayloadToString then forwards as is.
        /// </summary>
        public AOBudgetRepDealsGoals(AOBudgetRepDealsGoalsStructure properties)
        {
            LogStructure = properties;
        }
        public AOBudgetRepDealsGoals(
            string division = null,
            string department = null,
            string fieldInHubspot = null,
            string salesRepCode = null,
            string salesRepName = null,
            string budgetDate = null,
            string budgetQuantity = null)
        {
            LogStructure = new AOBudgetRepDealsGoalsStructure()
            {
                Division = division,
                Department = department,
                FieldInHubspot = fieldInHubspot,
                SalesRepCode = salesRepCode,
                SalesRepName = salesRepName,
                BudgetDate = budgetDate,
                BudgetQuantity = budgetQuantity
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        /// <summary>
        /// Holds the same seven values as the opportunity goals structure. All are strings and stay
        /// null when the string constructor omits them.
        /// </summary>
        public class AOBudgetRepDealsGoalsStructure : ILogStructure
        {
            public string Division { get; set; }
            public string Department { get; set; }
            public string FieldInHubspot { get; set; }
            public string SalesRepCode { get; set; }
            public string SalesRepName { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetQuantity { get; set; }
        }
    }
}
