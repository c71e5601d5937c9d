/*
 * Wraps one new-revenue budget row as an AO_BUDGET_NEW_REVENUE log entry with the fixed Source
 * label. Either constructor fills the read-only LogStructure once, and PayloadToString hands that
 * structure to MetricsLogger to produce the text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AOBudgetNewRevenue : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.AO_BUDGET_NEW_REVENUE;
        public static string Source = "Excel";
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        public AOBudgetNewRevenue(AOBudgetNewRevenueStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// Every omitted argument stays null, so new AOBudgetNewRevenue() yields a structure whose
        /// seven properties are all null.
        /// </summary>
        public AOBudgetNewRevenue(
            string division = null,
            string partner = null,
            string partnerName = null,
            string productType = null,
            string partnerType = null,
            string budgetDate = null,
            string budgetAmount = null)
        {
            LogStructure = new AOBudgetNewRevenueStructure()
            {
                Division = division,
                Partner = partner,
                PartnerName = partnerName,
                ProductType = productType,
                PartnerType = partnerType,
                BudgetDate = budgetDate,
                BudgetAmount = budgetAmount
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        /// <summary>
        /// BudgetDate and BudgetAmount are kept as plain strings. Nothing here parses or checks
        /// them, so any text the caller passes reaches the payload unchanged.
        /// </summary>
        public class AOBudgetNewRevenueStructure : ILogStructure
        {
            public string Division { get; set; }
            public string Partner { get; set; }
            public string PartnerName { get; set; }
            public string ProductType { get; set; }
            public string PartnerType { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetAmount { get; set; }
        }
    }
}
