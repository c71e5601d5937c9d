/*
 * Wraps one sales rep booking goal row as an AO_BUDGET_REP_BOOKING_GOALS log entry with the fixed
 * Source label. The structure is set once at construction and exposed only as ILogStructure, so
 * callers reading fields back must cast it to AOBudgetRepBookingGoalsStructure.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AOBudgetRepBookingGoals : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.AO_BUDGET_REP_BOOKING_GOALS;
        public static string Source = "Excel";
        /// <summary>
        /// Reads the static field on each call, so every instance reports the same type, and
        /// assigning LogType changes it for all of them.
        /// </summary>
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        public AOBudgetRepBookingGoals(AOBudgetRepBookingGoalsStructure properties)
        {
            LogStructure = properties;
        }
        public AOBudgetRepBookingGoals(
            string division = null,
            string department = null,
            string hubspotField = null,
            string salesRepCode = null,
            string salesRepName = null,
            string budgetDate = null,
            string budgetAmount = null)
        {
            LogStructure = new AOBudgetRepBookingGoalsStructure()
            {
                Division = division,
                Department = department,
                HubspotField = hubspotField,
                SalesRepCode = salesRepCode,
                SalesRepName = salesRepName,
                BudgetDate = budgetDate,
                BudgetAmount = budgetAmount
            };
        }

        /// <summary>
        /// Get-only, so only the constructors can set it, though the structure's own setters still
        /// let its contents change afterwards.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        public class AOBudgetRepBookingGoalsStructure : ILogStructure
        {
            public string Division { get; set; }
            public string Department { get; set; }
            public string HubspotField { get; set; }
            public string SalesRepCode { get; set; }
            public string SalesRepName { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetAmount { get; set; }
        }
    }
}
