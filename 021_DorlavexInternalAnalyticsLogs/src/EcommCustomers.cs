/*
 * Carries one customer record as an ECOMM_CUSTOMERS log with source "Ecomm". The record's contact,
 * address, tax and timestamp fields sit in an EcommCustomersStructure. That structure is either
 * passed in whole or built from seventeen optional strings. GetLogType and GetSource read the
 * class's static fields, and PayloadToString hands the held structure to
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommCustomers : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        /// <summary>
        /// Stores the caller's structure by reference rather than copying it. Edits made to it
        /// after construction are part of any payload produced later.
        /// </summary>
        public EcommCustomers(EcommCustomersStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All seventeen parameters default to null, so named arguments are the practical way to
        /// set a few fields. Every value, including TaxExempt and the two timestamps, is kept as a
        /// string exactly as passed. For example, "yes" or "1" for TaxExempt passes through
        /// unchanged.
        /// </summary>
        public EcommCustomers(string customerUuid = null, string firstName = null, string lastName = null,
            string fullName = null, string email = null, string phone = null, string organization = null,
            string address = null, string address2 = null, string country = null, string state = null,
            string city = null, string zip = null, string jobTitle = null, string taxExempt = null,
            string createdAt = null, string updatedAt = null)
        {
            // Each parameter lands in the property of the same name. A field added to the
            // structure without a matching parameter and assignment here stays null for entries
            // built through this constructor.
            LogStructure = new EcommCustomersStructure
            {
                CustomerUuid = customerUuid,
                FirstName = firstName,
                LastName = lastName,
                FullName = fullName,
                Email = email,
                Phone = phone,
                Organization = organization,
                Address = address,
                Address2 = address2,
                Country = country,
                State = state,
                City = city,
                Zip = zip,
                JobTitle = jobTitle,
                TaxExempt = taxExempt,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt
            };
        }


        public static TypeEnum LogType = TypeEnum.ECOMM_CUSTOMERS;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// All properties have public setters. The structure reads its values at the time
        /// PayloadToString is called, not when the entry is built.
        /// </summary>
        public class EcommCustomersStructure : ILogStructure
        {
            public string CustomerUuid { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string FullName { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
            public string Organization { get; set; }
            public string Address { get; set; }
            public string Address2 { get; set; }
            public string Country { get; set; }
            public string State { get; set; }
            public string City { get; set; }
            public string Zip { get; set; }
            public string JobTitle { get; set; }
            public string TaxExempt { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
        }
    }
}
