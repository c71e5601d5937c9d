/*
 * Carries one customer budget row as a BUDGET_CUSTOMER log with source "Excel". The row has its
 * budget source, the dimension codes (customer type, division, department, partner, product,
 * subaccount, partner type) and one dated budget quantity. A constructor sets LogStructure once,
 * and PayloadToString hands it to MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ExcelBudgetCustomer : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public ExcelBudgetCustomer(ExcelBudgetCustomerStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// There are ten optional strings, and omitted ones stay null. BudgetDate and
        /// BudgetQuantity are kept as text, so "2.50" and "2.5" remain different values here. The
        /// dimension codes are not matched against any dimension name logs.
        /// </summary>
        public ExcelBudgetCustomer(string budgetSource = null, string customerType = null, string division = null,
            string department = null, string partnerCode = null, string productType = null, string subaccount = null,
            string partnerType = null, string budgetDate = null, string budgetQuantity = null)
        {
            // Parameters map one to one onto properties in the same order. A reordering in one
            // place without the other would not fail to compile as long as names still match.
            LogStructure = new ExcelBudgetCustomerStructure
            {
                BudgetSource = budgetSource,
                CustomerType = customerType,
                Division = division,
                Department = department,
                PartnerCode = partnerCode,
                ProductType = productType,
                Subaccount = subaccount,
                PartnerType = partnerType,
                BudgetDate = budgetDate,
                BudgetQuantity = budgetQuantity
            };
        }


        public static TypeEnum LogType = TypeEnum.BUDGET_CUSTOMER;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// Every field is a settable string, reached through LogStructure after a cast to this
        /// type.
        /// </summary>
        public class ExcelBudgetCustomerStructure : ILogStructure
        {
            public string BudgetSource { get; set; }
            public string CustomerType { get; set; }
            public string Division { get; set; }
            public string Department { get; set; }
            public string PartnerCode { get; set; }
            public string ProductType { get; set; }
            public string Subaccount { get; set; }
            public string PartnerType { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetQuantity { get; set; }
        }
    }
}
