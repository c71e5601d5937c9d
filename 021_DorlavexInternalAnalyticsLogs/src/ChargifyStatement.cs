/*
 * Records one billing statement as a log entry, keeping its site, customer, address and balance
 * details as strings in a nested structure. Either constructor fills the single LogStructure
 * reference, which cannot be swapped afterwards. PayloadToString passes that structure to
 * MetricsLogger.PayloadToString on every call. Type and source come from static fields shared by
 * all instances.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// The only per-instance state is the structure reference; type and source are class-wide.
    /// </summary>
    public class ChargifyStatement : INoOrganisationEventLog
    {
        /// <summary>
        /// Static and assignable, so GetLogType for every ChargifyStatement follows any later
        /// assignment.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_STATEMENT;
        /// <summary>
        /// GetSource reads this at call time, so changing it affects all instances at once.
        /// </summary>
        public static string Source = "Chargify";
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public string GetSource()
        {
            return Source;
        }
        //Standard Logging Structure
        public class ChargifyStatementStructure : ILogStructure
        {
            /// <summary>
            /// These site fields mirror those in the product, subscription and transaction
            /// structures and are stored without any format check.
            /// </summary>
            public string SiteId { get; set; }
            public string SiteName { get; set; }
            public string SiteSubdomain { get; set; }
            public string SiteCurrency { get; set; }
            public string SiteSellerId { get; set; }
            public string SiteRelationshipInvoicingEnabled { get; set; }
            public string SiteCustomerHierarchyEnabled { get; set; }
            public string SiteWhopaysEnabled { get; set; }
            public string SiteWhopaysDefaultPayer { get; set; }
            public string SiteDefaultPaymentCollectionMethod { get; set; }
            /// <summary>
            /// StatementId and SubscriptionId are stored as given; no link between them, or to any
            /// other log entry, is checked here.
            /// </summary>
            public string StatementId { get; set; }
            public string SubscriptionId { get; set; }
            /// <summary>
            /// CreatedAt and UpdatedAt are text with no parsing or ordering rule.
            /// </summary>
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            /// <summary>
            /// OpenedAt, ClosedAt and SettledAt are independent strings, so a statement with
            /// SettledAt set but ClosedAt null is accepted.
            /// </summary>
            public string ClosedAt { get; set; }
            public string OpenedAt { get; set; }
            public string SettledAt { get; set; }
            /// <summary>
            /// The billing and shipping address blocks run in parallel but stay separate; filling
            /// billing fields never copies anything into the shipping ones.
            /// </summary>
            public string CustomerBillingAddress { get; set; }
            public string CustomerBillingAddress2 { get; set; }
            public string CustomerBillingCity { get; set; }
            public string CustomerBillingCountry { get; set; }
            public string CustomerBillingState { get; set; }
            public string CustomerBillingZip { get; set; }
            /// <summary>
            /// The name and organization fields are separate and optional; all three may be null
            /// together.
            /// </summary>
            public string CustomerFirstName { get; set; }
            public string CustomerLastName { get; set; }
            public string CustomerOrganization { get; set; }
            public string CustomerShippingAddress { get; set; }
            public string CustomerShippingAddress2 { get; set; }
            public string CustomerShippingCity { get; set; }
            public string CustomerShippingCountry { get; set; }
            public string CustomerShippingState { get; set; }
            public string CustomerShippingZip { get; set; }
            /// <summary>
            /// CustomerTaxExempt is text, not a bool, so a value such as "yes" or "true" is kept
            /// verbatim.
            /// </summary>
            public string CustomerTaxExempt { get; set; }
            /// <summary>
            /// Cent amounts are not reconciled: nothing checks StartingBalanceInCents and
            /// TotalInCents against EndingBalanceInCents, so "100", "50" and "999" are stored as
            /// given.
            /// </summary>
            public string TotalInCents { get; set; }
            public string EndingBalanceInCents { get; set; }
            public string StartingBalanceInCents { get; set; }
            public string Memo { get; set; }
        }
        /// <summary>
        /// Stores the passed object by reference, so a caller that edits it afterwards changes this
        /// entry's payload. A null argument leaves LogStructure null.
        /// </summary>
        public ChargifyStatement(ChargifyStatementStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Omitted arguments default to null, so new ChargifyStatement(statementId: "s1", memo:
        /// "x") sets two properties and leaves the rest null. Since every parameter is a string,
        /// positional calls rely entirely on this order.
        /// </summary>
        public ChargifyStatement(string siteId = default(string), string siteName = default(string), string siteSubdomain = default(string), string siteCurrency = default(string), string siteSellerId = default(string), string siteRelationshipInvoicingEnabled = default(string), string siteCustomerHierarchyEnabled = default(string), string siteWhopaysEnabled = default(string), string siteWhopaysDefaultPayer = default(string), string siteDefaultPaymentCollectionMethod = default(string), string statementId = default(string), string subscriptionId = default(string), string createdAt = default(string), string updatedAt = default(string), string closedAt = default(string), string openedAt = default(string), string settledAt = default(string), string customerBillingAddress = default(string), string customerBillingAddress2 = default(string), string customerBillingCity = default(string), string customerBillingCountry = default(string), string customerBillingState = default(string), string customerBillingZip = default(string), string customerFirstName = default(string), string customerLastName = default(string), string customerOrganization = default(string), string customerShippingAddress = default(string), string customerShippingAddress2 = default(string), string customerShippingCity = default(string), string customerShippingCountry = default(string), string customerShippingState = default(string), string customerShippingZip = default(string), string customerTaxExempt = default(string), string totalInCents = default(string), string endingBalanceInCents = default(string), string startingBalanceInCents = default(string), string memo = default(string))
        {
            // Creates a new structure each time and assigns each parameter to its matching
            // property, ending with Memo.
            this.LogStructure = new ChargifyStatementStructure()
            {
                SiteId = siteId,
                SiteName = siteName,
                SiteSubdomain = siteSubdomain,
                SiteCurrency = siteCurrency,
                SiteSellerId = siteSellerId,
                SiteRelationshipInvoicingEnabled = siteRelationshipInvoicingEnabled,
                SiteCustomerHierarchyEnabled = siteCustomerHierarchyEnabled,
                SiteWhopaysEnabled = siteWhopaysEnabled,
                SiteWhopaysDefaultPayer = siteWhopaysDefaultPayer,
                SiteDefaultPaymentCollectionMethod = siteDefaultPaymentCollectionMethod,
                StatementId = statementId,
                SubscriptionId = subscriptionId,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                ClosedAt = closedAt,
                OpenedAt = openedAt,
                SettledAt = settledAt,
                CustomerBillingAddress = customerBillingAddress,
                CustomerBillingAddress2 = customerBillingAddress2,
                CustomerBillingCity = customerBillingCity,
                CustomerBillingCountry = customerBillingCountry,
                CustomerBillingState = customerBillingState,
                CustomerBillingZip = customerBillingZip,
                CustomerFirstName = customerFirstName,
                CustomerLastName = customerLastName,
                CustomerOrganization = customerOrganization,
                CustomerShippingAddress = customerShippingAddress,
                CustomerShippingAddress2 = customerShippingAddress2,
                CustomerShippingCity = customerShippingCity,
                CustomerShippingCountry = customerShippingCountry,
                CustomerShippingState = customerShippingState,
                CustomerShippingZip = customerShippingZip,
                CustomerTaxExempt = customerTaxExempt,
                TotalInCents = totalInCents,
                EndingBalanceInCents = endingBalanceInCents,
                StartingBalanceInCents = startingBalanceInCents,
                Memo = memo,
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Hands the current structure to MetricsLogger on each call; no text is cached in this
        /// class.
        /// </summary>
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
