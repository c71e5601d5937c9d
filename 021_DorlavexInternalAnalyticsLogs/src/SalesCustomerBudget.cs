/*
 * Wraps one sales customer budget row as a log record of type SALES_CUSTOMER_BUDGET from source
 * "Excel". The nested structure holds a division, debtor code, effective date, primary class and
 * value as text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class SalesCustomerBudget : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Value is a string, so amounts keep the caller's formatting and are not summed or checked
        /// here.
        /// </summary>
        public class SalesCustomerBudgetStructure : ILogStructure
        {
            public string Division { get; set; }

            public string DebtorCode { get; set; }      

            public string EffectiveDate { get; set; }

            public string PrimaryClass { get; set; }

            public string Value { get; set; }


        }

        public SalesCustomerBudget(SalesCustomerBudgetStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All five parameters are optional, so new SalesCustomerBudget() gives a structure with
        /// every field null.
        /// </summary>
        public SalesCustomerBudget(string division = null, string debtorCode = null, string effectiveDate = null, string primaryClass = null, string value = null)
        {

            LogStructure = new SalesCustomerBudgetStructure
            {
                Division = division,
                DebtorCode = debtorCode,
                EffectiveDate = effectiveDate,
                PrimaryClass = primaryClass,
                Value = value,

            };
        }

        /// <summary>
        /// The property is typed as ILogStructure, so readers must cast it to reach DebtorCode and
        /// the other fields.
        /// </summary>
        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.SALES_CUSTOMER_BUDGET;

        public static string Source = "Excel";

    }
}
