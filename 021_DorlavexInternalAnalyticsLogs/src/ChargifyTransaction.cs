/*
 * Represents one transaction as a log entry, keeping site context, transaction identity, amounts,
 * gateway, card and component details as strings in a nested structure. Construction either takes
 * a ready-made structure or builds one from named optional arguments, and the resulting
 * LogStructure never changes afterwards. Type and source are class-wide statics, and
 * PayloadToString passes the structure to MetricsLogger.PayloadToString whenever it is called.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Each instance holds one structure reference and nothing else.
    /// </summary>
    public class ChargifyTransaction : INoOrganisationEventLog
    {
        /// <summary>
        /// Static and not readonly, so reassigning it changes what GetLogType reports for all
        /// transactions.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_TRANSACTION;
        /// <summary>
        /// GetSource returns whatever this field holds at the time of the call.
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
        public class ChargifyTransactionStructure : ILogStructure
        {
            /// <summary>
            /// The site fields match those in the product, statement and subscription structures.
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
            public string TransactionId { get; set; }
            public string SubscriptionId { get; set; }
            /// <summary>
            /// TransactionType, Kind and TransactionTypeBis are three separate strings. None is
            /// derived from another, so each must be passed on its own.
            /// </summary>
            public string TransactionType { get; set; }
            public string Kind { get; set; }
            public string TransactionTypeBis { get; set; }
            /// <summary>
            /// Success is text rather than bool, so "false" and null are distinct stored values,
            /// and neither is interpreted here.
            /// </summary>
            public string Success { get; set; }
            /// <summary>
            /// AmountInCents and RefundedAmountInCents are not compared, so a refund larger than
            /// the amount, such as "800" against "500", is stored unchanged.
            /// </summary>
            public string AmountInCents { get; set; }
            public string Memo { get; set; }
            public string CreatedAt { get; set; }
            /// <summary>
            /// The starting and ending balances are kept as given, with no arithmetic check against
            /// AmountInCents.
            /// </summary>
            public string StartingBalanceInCents { get; set; }
            public string EndingBalanceInCents { get; set; }
            /// <summary>
            /// The gateway fields are copied verbatim. GatewayResponse further down is a single
            /// string, so any structured response must already be flattened by the caller.
            /// </summary>
            public string GatewayUsed { get; set; }
            public string GatewayTransactionId { get; set; }
            public string GatewayOrderId { get; set; }
            /// <summary>
            /// The payment, product, tax, component, statement, customer and parent identifiers are
            /// independent strings; none is resolved or checked here.
            /// </summary>
            public string PaymentId { get; set; }
            public string ProductId { get; set; }
            public string TaxId { get; set; }
            public string ComponentId { get; set; }
            public string StatementId { get; set; }
            public string CustomerId { get; set; }
            public string ItemName { get; set; }
            public string ParentId { get; set; }
            public string Role { get; set; }
            /// <summary>
            /// CardNumber, CardExpiration and CardType are stored exactly as passed, with no format
            /// or expiry check in this class.
            /// </summary>
            public string CardNumber { get; set; }
            public string CardExpiration { get; set; }
            public string CardType { get; set; }
            public string RefundedAmountInCents { get; set; }
            /// <summary>
            /// PeriodRangeStart and PeriodRangeEnd carry no ordering rule.
            /// </summary>
            public string PeriodRangeStart { get; set; }
            public string PeriodRangeEnd { get; set; }
            /// <summary>
            /// PricePointId and PricePointHandle, and the Component variants below, are separate
            /// pairs; nothing keeps an id consistent with its handle.
            /// </summary>
            public string PricePointId { get; set; }
            public string PricePointHandle { get; set; }
            public string GatewayResponse { get; set; }
            public string ComponentHandle { get; set; }
            public string ComponentPricePointId { get; set; }
            public string ComponentPricePointHandle { get; set; }
        }
        /// <summary>
        /// Keeps the caller's object by reference, not a copy; a null argument leaves LogStructure
        /// null.
        /// </summary>
        public ChargifyTransaction(ChargifyTransactionStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Every parameter is an optional string defaulting to null, so new
        /// ChargifyTransaction(transactionId: "t5", amountInCents: "1200") fills two properties and
        /// leaves the other fields null. Positional calls depend on this exact order, because a
        /// shifted argument still type-checks as a string.
        /// </summary>
        public ChargifyTransaction(string siteId = default(string), string siteName = default(string), string siteSubdomain = default(string), string siteCurrency = default(string), string siteSellerId = default(string), string siteRelationshipInvoicingEnabled = default(string), string siteCustomerHierarchyEnabled = default(string), string siteWhopaysEnabled = default(string), string siteWhopaysDefaultPayer = default(string), string siteDefaultPaymentCollectionMethod = default(string), string transactionId = default(string), string subscriptionId = default(string), string transactionType = default(string), string kind = default(string), string transactionTypeBis = default(string), string success = default(string), string amountInCents = default(string), string memo = default(string), string createdAt = default(string), string startingBalanceInCents = default(string), string endingBalanceInCents = default(string), string gatewayUsed = default(string), string gatewayTransactionId = default(string), string gatewayOrderId = default(string), string paymentId = default(string), string productId = default(string), string taxId = default(string), string componentId = default(string), string statementId = default(string), string customerId = default(string), string itemName = default(string), string parentId = default(string), string role = default(string), string cardNumber = default(string), string cardExpiration = default(string), string cardType = default(string), string refundedAmountInCents = default(string), string periodRangeStart = default(string), string periodRangeEnd = default(string), string pricePointId = default(string), string pricePointHandle = default(string), string gatewayResponse = default(string), string componentHandle = default(string), string componentPricePointId = default(string), string componentPricePointHandle = default(string))
        {
            // Builds a fresh structure on each call and assigns each parameter to its like-named
            // property.
            this.LogStructure = new ChargifyTransactionStructure()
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
                TransactionId = transactionId,
                SubscriptionId = subscriptionId,
                TransactionType = transactionType,
                Kind = kind,
                TransactionTypeBis = transactionTypeBis,
                Success = success,
                AmountInCents = amountInCents,
                Memo = memo,
                CreatedAt = createdAt,
                StartingBalanceInCents = startingBalanceInCents,
                EndingBalanceInCents = endingBalanceInCents,
                GatewayUsed = gatewayUsed,
                GatewayTransactionId = gatewayTransactionId,
                GatewayOrderId = gatewayOrderId,
                PaymentId = paymentId,
                ProductId = productId,
                TaxId = taxId,
                ComponentId = componentId,
                StatementId = statementId,
                CustomerId = customerId,
                ItemName = itemName,
                ParentId = parentId,
                Role = role,
                CardNumber = cardNumber,
                CardExpiration = cardExpiration,
                CardType = cardType,
                RefundedAmountInCents = refundedAmountInCents,
                PeriodRangeStart = periodRangeStart,
                PeriodRangeEnd = periodRangeEnd,
                PricePointId = pricePointId,
                PricePointHandle = pricePointHandle,
                GatewayResponse = gatewayResponse,
                ComponentHandle = componentHandle,
                ComponentPricePointId = componentPricePointId,
                ComponentPricePointHandle = componentPricePointHandle
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Nothing is cached; each call passes the structure's current state to MetricsLogger.
        /// </summary>
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
