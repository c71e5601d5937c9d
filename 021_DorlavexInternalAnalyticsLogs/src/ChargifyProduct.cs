/*
 * Wraps one product record as a log entry. A nested structure holds every field as a string, and
 * two constructors fill it, either from a ready-made structure or from named optional arguments.
 * PayloadToString hands the stored structure to MetricsLogger.PayloadToString. The log type and
 * source come from two static fields that every instance reads through GetLogType and GetSource,
 * so they are shared across instances rather than set per entry. No call order is needed: once
 * constructed, the structure reference cannot be replaced, and payload text is produced on demand
 * from whatever the structure holds at that moment.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Each instance holds only one structure reference, set once in a constructor; type and source
    /// are class-wide.
    /// </summary>
    public class ChargifyProduct : INoOrganisationEventLog
    {
        /// <summary>
        /// Shared by all instances and read on every GetLogType call. Because it is static and not
        /// readonly, assigning it anywhere changes the reported type for every existing and future
        /// ChargifyProduct.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_PRODUCT;
        /// <summary>
        /// Follows the same sharing rule as LogType: GetSource reads this field on each call, so
        /// one assignment changes the source for all instances.
        /// </summary>
        public static string Source = "Chargify";
        /// <summary>
        /// Returns the static LogType rather than a per-instance value, so two products built with
        /// different data still report the same type.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        /// <summary>
        /// Reads the static Source at call time, not a copy taken at construction.
        /// </summary>
        public string GetSource()
        {
            return Source;
        }
        //Standard Logging Structure
        public class ChargifyProductStructure : ILogStructure
        {
            /// <summary>
            /// These site fields appear in the same order in the statement, subscription and
            /// transaction structures. They are plain strings, so no identifier format is checked.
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
            /// Nothing ties ProductFamilyId to ProductId here, so any pair is stored exactly as
            /// given.
            /// </summary>
            public string ProductFamilyId { get; set; }
            public string ProductFamilyName { get; set; }
            public string ProductFamilyDescription { get; set; }
            public string ProductFamilyHandle { get; set; }
            public string ProductFamilyAccountingCode { get; set; }
            public string ProductId { get; set; }
            public string Name { get; set; }
            public string Handle { get; set; }
            public string Description { get; set; }
            public string AccountingCode { get; set; }
            /// <summary>
            /// RequestCreditCard here and RequireCreditCard further down are separate properties
            /// filled from separate parameters; setting one never sets the other.
            /// </summary>
            public string RequestCreditCard { get; set; }
            public string ExpirationInterval { get; set; }
            public string ExpirationIntervalUnit { get; set; }
            /// <summary>
            /// Timestamps stay as strings with no parsing, time zone or ordering check, so an
            /// UpdatedAt earlier than CreatedAt is kept unchanged.
            /// </summary>
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            /// <summary>
            /// Money amounts are text in cents with no conversion. A value of "1999" stays the
            /// string "1999"; it is neither turned into 19.99 nor checked to be a number.
            /// </summary>
            public string PriceInCents { get; set; }
            public string Interval { get; set; }
            public string IntervalUnit { get; set; }
            public string InitialChargeInCents { get; set; }
            public string TrialPriceInCents { get; set; }
            public string TrialInterval { get; set; }
            public string TrialIntervalUnit { get; set; }
            public string ArchivedAt { get; set; }
            public string RequireCreditCard { get; set; }
            public string ReturnParams { get; set; }
            public string Taxable { get; set; }
            public string UpdateReturnUrl { get; set; }
            public string TaxCode { get; set; }
            public string InitialChargeAfterTrial { get; set; }
            /// <summary>
            /// VersionNumber is a string too, so ordinal text comparison puts "10" before "9".
            /// </summary>
            public string VersionNumber { get; set; }
            public string UpdateReturnParams { get; set; }
            /// <summary>
            /// ProductPricePointId and DefaultProductPricePointId are independent fields, and
            /// nothing checks that they agree.
            /// </summary>
            public string ProductPricePointId { get; set; }
            public string ProductPricePointName { get; set; }
            public string RequestBillingAddress { get; set; }
            public string RequireBillingAddress { get; set; }
            public string RequireShippingAddress { get; set; }
            public string DefaultProductPricePointId { get; set; }
        }
        /// <summary>
        /// Keeps the caller's structure object itself, not a copy, so later changes the caller
        /// makes to that object reach the next PayloadToString call. A null argument is stored as
        /// null with no check.
        /// </summary>
        public ChargifyProduct(ChargifyProductStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Every parameter is an optional string defaulting to null, so omitted fields end up null.
        /// For example, new ChargifyProduct(productId: "7", priceInCents: "500") yields a structure
        /// with only ProductId and PriceInCents set. Because all parameters share the type string,
        /// a positional call depends purely on this order, and inserting a parameter in the middle
        /// shifts later arguments without a compile error.
        /// </summary>
        public ChargifyProduct(string siteId = default(string), string siteName = default(string), string siteSubdomain = default(string), string siteCurrency = default(string), string siteSellerId = default(string), string siteRelationshipInvoicingEnabled = default(string), string siteCustomerHierarchyEnabled = default(string), string siteWhopaysEnabled = default(string), string siteWhopaysDefaultPayer = default(string), string siteDefaultPaymentCollectionMethod = default(string), string productFamilyId = default(string), string productFamilyName = default(string), string productFamilyDescription = default(string), string productFamilyHandle = default(string), string productFamilyAccountingCode = default(string), string productId = default(string), string name = default(string), string handle = default(string), string description = default(string), string accountingCode = default(string), string requestCreditCard = default(string), string expirationInterval = default(string), string expirationIntervalUnit = default(string), string createdAt = default(string), string updatedAt = default(string), string priceInCents = default(string), string interval = default(string), string intervalUnit = default(string), string initialChargeInCents = default(string), string trialPriceInCents = default(string), string trialInterval = default(string), string trialIntervalUnit = default(string), string archivedAt = default(string), string requireCreditCard = default(string), string returnParams = default(string), string taxable = default(string), string updateReturnUrl = default(string), string taxCode = default(string), string initialChargeAfterTrial = default(string), string versionNumber = default(string), string updateReturnParams = default(string), string productPricePointId = default(string), string productPricePointName = default(string), string requestBillingAddress = default(string), string requireBillingAddress = default(string), string requireShippingAddress = default(string), string defaultProductPricePointId = default(string))
        {
            // Builds a fresh structure on each call, copying each parameter into the property of
            // the same name; it is reachable afterwards only through LogStructure.
            this.LogStructure = new ChargifyProductStructure()
            {
                SiteId=siteId,
                SiteName=siteName,
                SiteSubdomain=siteSubdomain,
                SiteCurrency=siteCurrency,
                SiteSellerId=siteSellerId,
                SiteRelationshipInvoicingEnabled=siteRelationshipInvoicingEnabled,
                SiteCustomerHierarchyEnabled=siteCustomerHierarchyEnabled,
                SiteWhopaysEnabled=siteWhopaysEnabled,
                SiteWhopaysDefaultPayer=siteWhopaysDefaultPayer,
                SiteDefaultPaymentCollectionMethod=siteDefaultPaymentCollectionMethod,
                ProductFamilyId=productFamilyId,
                ProductFamilyName=productFamilyName,
                ProductFamilyDescription=productFamilyDescription,
                ProductFamilyHandle=productFamilyHandle,
                ProductFamilyAccountingCode=productFamilyAccountingCode,
                ProductId=productId,
                Name=name,
                Handle=handle,
                Description=description,
                AccountingCode=accountingCode,
                RequestCreditCard=requestCreditCard,
                ExpirationInterval=expirationInterval,
                ExpirationIntervalUnit=expirationIntervalUnit,
                CreatedAt=createdAt,
                UpdatedAt=updatedAt,
                PriceInCents=priceInCents,
                Interval=interval,
                IntervalUnit=intervalUnit,
                InitialChargeInCents=initialChargeInCents,
                TrialPriceInCents=trialPriceInCents,
                TrialInterval=trialInterval,
                TrialIntervalUnit=trialIntervalUnit,
                ArchivedAt=archivedAt,
                RequireCreditCard=requireCreditCard,
                ReturnParams=returnParams,
                Taxable=taxable,
                UpdateReturnUrl=updateReturnUrl,
                TaxCode=taxCode,
                InitialChargeAfterTrial=initialChargeAfterTrial,
                VersionNumber=versionNumber,
                UpdateReturnParams=updateReturnParams,
                ProductPricePointId=productPricePointId,
                ProductPricePointName=productPricePointName,
                RequestBillingAddress=requestBillingAddress,
                RequireBillingAddress=requireBillingAddress,
                RequireShippingAddress=requireShippingAddress,
                DefaultProductPricePointId=defaultProductPricePointId,
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Passes the current structure on each call; nothing is cached in this class.
        /// </summary>
        public string PayloadToString()
        {
            // The argument's declared type is ILogStructure, the property's type, not the concrete
            // structure type.
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
