/*
 * Records one billing component, with the site and product family it belongs to, as an
 * INoOrganisationEventLog. The site and product-family fields reuse the names found in the coupon
 * structure, and the site fields also appear in the customer structure. Each class declares its
 * own copy with no shared base, so a change to one reaches none of the others. Construction sets
 * the get-only LogStructure once, and PayloadToString forwards it to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ChargifyComponent : INoOrganisationEventLog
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
        /// Static and shared by all instances. Each billing event class holds its own copy of this
        /// Source value, so they stay equal only by being edited together.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_COMPONENT;
        public static string Source = "Chargify";

        /// <summary>
        /// Adopts the passed structure by reference. A bare null literal picks this overload and
        /// leaves LogStructure null.
        /// </summary>
        public ChargifyComponent(ChargifyComponentStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Values are text throughout, so prices, counts, flags and timestamps are neither parsed
        /// nor checked here.
        /// </summary>
        public class ChargifyComponentStructure : ILogStructure
        {
            /// <summary>
            /// The ten site fields are repeated on every component record, and nothing here checks
            /// that they match across records.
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
            public string ProductFamilyId { get; set; }
            public string ProductFamilyName { get; set; }
            public string ProductFamilyDescription { get; set; }
            public string ProductFamilyHandle { get; set; }
            public string ProductFamilyAccountingCode { get; set; }
            public string ComponentId { get; set; }
            public string Name { get; set; }
            public string Handle { get; set; }
            public string PricingScheme { get; set; }
            public string UnitName { get; set; }
            /// <summary>
            /// UnitPrice is a string and is not tied to PricingScheme or PricePointCount; each is
            /// copied from its own argument.
            /// </summary>
            public string UnitPrice { get; set; }
            public string Kind { get; set; }
            /// <summary>
            /// Archived and ArchivedAt come from separate arguments, so a record may carry one
            /// without the other.
            /// </summary>
            public string Archived { get; set; }
            public string ArchivedAt { get; set; }
            public string Taxable { get; set; }
            public string Description { get; set; }
            public string DefaultPricePointId { get; set; }
            public string PricePointCount { get; set; }
            public string PricePointsUrl { get; set; }
            public string TaxCode { get; set; }
            public string Recurring { get; set; }
            public string UpgradeCharge { get; set; }
            public string DowngradeCredit { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            public string DefaultPricePointName { get; set; }
            public string HideDateRangeOnInvoice { get; set; }
            public string AllowFractionalQuantities { get; set; }

            /// <summary>
            /// Needed by the object initializer in the outer constructor.
            /// </summary>
            public ChargifyComponentStructure()
            {
            }
        }

        /// <summary>
        /// Thirty-eight optional string arguments all default to null. Because they share one type,
        /// a positional call off by one place still compiles and shifts every later field, so name
        /// the arguments.
        /// </summary>
        public ChargifyComponent(string siteId = null, string siteName = null, string siteSubdomain = null, string siteCurrency = null, string siteSellerId = null, string siteRelationshipInvoicingEnabled = null, string siteCustomerHierarchyEnabled = null, string siteWhopaysEnabled = null, string siteWhopaysDefaultPayer = null, string siteDefaultPaymentCollectionMethod = null, string productFamilyId = null, string productFamilyName = null, string productFamilyDescription = null, string productFamilyHandle = null, string productFamilyAccountingCode = null, string componentId = null, string name = null, string handle = null, string pricingScheme = null, string unitName = null, string unitPrice = null, string kind = null, string archived = null, string archivedAt = null, string taxable = null, string description = null, string defaultPricePointId = null, string pricePointCount = null, string pricePointsUrl = null, string taxCode = null, string recurring = null, string upgradeCharge = null, string downgradeCredit = null, string createdAt = null, string updatedAt = null, string defaultPricePointName = null, string hideDateRangeOnInvoice = null, string allowFractionalQuantities = null)
        {
            LogStructure = new ChargifyComponentStructure()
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
                ProductFamilyId = productFamilyId,
                ProductFamilyName = productFamilyName,
                ProductFamilyDescription = productFamilyDescription,
                ProductFamilyHandle = productFamilyHandle,
                ProductFamilyAccountingCode = productFamilyAccountingCode,
                ComponentId = componentId,
                Name = name,
                Handle = handle,
                PricingScheme = pricingScheme,
                UnitName = unitName,
                UnitPrice = unitPrice,
                Kind = kind,
                Archived = archived,
                ArchivedAt = archivedAt,
                Taxable = taxable,
                Description = description,
                DefaultPricePointId = defaultPricePointId,
                PricePointCount = pricePointCount,
                PricePointsUrl = pricePointsUrl,
                TaxCode = taxCode,
                Recurring = recurring,
                UpgradeCharge = upgradeCharge,
                DowngradeCredit = downgradeCredit,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                DefaultPricePointName = defaultPricePointName,
                HideDateRangeOnInvoice = hideDateRangeOnInvoice,
                AllowFractionalQuantities = allowFractionalQuantities,
            };
        }

        /// <summary>
        /// Exposed only as the interface; cast to the nested structure to reach its fields.
        /// </summary>
        public ILogStructure LogStructure { get; }


        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
