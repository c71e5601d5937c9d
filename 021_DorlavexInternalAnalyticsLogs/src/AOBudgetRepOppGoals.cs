/*
 * Wraps one sales rep opportunity goal row as an AO_BUDGET_REP_OPP_GOALS log entry with the fixed
 * Source label. Its fields match the deals goals structure one for one, and the LogType value
 * carried on the entry sets the two apart.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AOBudgetRepOppGoals : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.AO_BUDGET_REP_OPP_GOALS;
        public static string Source = "Excel";
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        public AOBudgetRepOppGoals(AOBudgetRepOppGoalsStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// Copies each argument into a new structure by name. A caller passing arguments by
        /// position must keep this order, since all seven are strings and a swapped pair still
        /// compiles.
        /// </summary>
        public AOBudgetRepOppGoals(
            string division = null,
            string department = null,
            string fieldInHubspot = null,
            string salesRepCode = null,
            string salesRepName = null,
            string budgetDate = null,
            string budgetQuantity = null)
        {
            LogStructure = new AOBudgetRepOppGoalsStructure()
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

        /// <summary>
        /// Typed as ILogStructure, so reading BudgetQuantity back needs a cast to
        /// AOBudgetRepOppGoalsStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        public class AOBudgetRepOppGoalsStructure : ILogStructure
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
