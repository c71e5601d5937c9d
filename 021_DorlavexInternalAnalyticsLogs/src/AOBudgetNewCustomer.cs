/*
 * Wraps one row of new-customer budget data as a log entry of type AO_BUDGET_NEW_CUSTOMER, with
 * the fixed source label held in Source. A caller builds it from a ready
 * AOBudgetNewCustomerStructure or from nine optional strings, which are copied into a fresh
 * structure. The caller then reads the type and source through the getters. PayloadToString hands
 * the stored structure to MetricsLogger to produce the payload text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class AOBudgetNewCustomer : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.AO_BUDGET_NEW_CUSTOMER;
        public static string Source = "Excel";
        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        /// <summary>
        /// Keeps the given reference, so later edits to that structure show in the payload. A call
        /// with a single null argument binds to this constructor, not the string one, because the
        /// string one would need default values; that call leaves LogStructure null.
        /// </summary>
        public AOBudgetNewCustomer(AOBudgetNewCustomerStructure properties)
        {
            LogStructure = properties;
        }
        public AOBudgetNewCustomer(
            string division = null,
            string column1 = null, 
            string status = null, 
            string partner = null, 
            string partnerName = null, 
            string productType = null, 
            string partnerType = null, 
            string budgetDate = null, 
            string budgetQuantity = null)
        {
            LogStructure = new AOBudgetNewCustomerStructure()
            {
                Division = division,
                Column1 = column1,
                Status = status,
                Partner = partner,
                PartnerName = partnerName,
                ProductType = productType,
                PartnerType = partnerType,
                BudgetDate = budgetDate,
                BudgetQuantity = budgetQuantity
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        public class AOBudgetNewCustomerStructure : ILogStructure
        {
            public string Division { get; set; }
            public string Column1 { get; set; }
            public string Status { get; set; }
            public string Partner { get; set; }
            public string PartnerName { get; set; }
            public string ProductType { get; set; }
            public string PartnerType { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetQuantity { get; set; }
        }
    }
}
