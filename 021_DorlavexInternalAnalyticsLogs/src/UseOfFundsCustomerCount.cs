/*
 * Wraps one use-of-funds customer-count row as a log record of type USE_OF_FUNDS_CUSTOMER_COUNT
 * from source "Excel". Nine text fields, from Division through a date and a quantity, sit in the
 * nested structure. Either constructor fills it, and PayloadToString forwards it to
 * MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class UseOfFundsCustomerCount : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Quantity is a string, so a count such as "12" is stored as text and never totalled or
        /// range-checked.
        /// </summary>
        public class UseOfFundsCustomerCountStructure : ILogStructure
        {
            public string Division { get; set; }

            public string CustomerType { get; set; }      

            public string Department { get; set; }

            public string PartnerCode { get; set; }

            public string ProductType { get; set; }

            public string SubAccount { get; set; }

            public string PartnerType { get; set; }

            public string UseOfFundsDate { get; set; }

            public string Quantity { get; set; }


        }

        /// <summary>
        /// Keeps the caller's reference, so changing that object later changes this record's
        /// payload.
        /// </summary>
        public UseOfFundsCustomerCount(UseOfFundsCustomerCountStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Takes nine strings of the same type in the order division, customerType, department,
        /// partnerCode, productType, subAccount, partnerType, useOfFundsDate, quantity; named
        /// arguments keep them from shifting.
        /// </summary>
        public UseOfFundsCustomerCount(string division = null, string customerType = null, string department = null, string partnerCode = null, string productType = null, string subAccount = null, string partnerType = null, string useOfFundsDate = null, string quantity = null)
        {

            LogStructure = new UseOfFundsCustomerCountStructure
            {
                Division = division,
                CustomerType = customerType,
                Department = department,
                PartnerCode = partnerCode,
                ProductType = productType,
                SubAccount = subAccount,
                PartnerType = partnerType,
                UseOfFundsDate = useOfFundsDate,
                Quantity = quantity,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.USE_OF_FUNDS_CUSTOMER_COUNT;

        public static string Source = "Excel";

    }
}
