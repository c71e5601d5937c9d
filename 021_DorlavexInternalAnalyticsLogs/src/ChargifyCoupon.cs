/*
 * Records one coupon, with its site and product family, as an INoOrganisationEventLog. Its first
 * fifteen fields carry the same names as the component structure's first fifteen, but they are
 * separate declarations, so edits must be repeated in each class. The long constructor copies each
 * optional argument into the matching property, and the short one adopts a prepared structure.
 * PayloadToString passes the get-only LogStructure to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ChargifyCoupon : INoOrganisationEventLog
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
        /// Shared static, so every coupon event reports this tag, and reassigning it changes
        /// instances already created.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_COUPON;
        public static string Source = "Chargify";

        /// <summary>
        /// Keeps the caller's object rather than a copy, so the caller and the event see each
        /// other's later edits. A bare null literal binds here and leaves LogStructure null.
        /// </summary>
        public ChargifyCoupon(ChargifyCouponStructure properties)
        {
            LogStructure = properties;
        }

        public class ChargifyCouponStructure : ILogStructure
        {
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
            public string CouponId { get; set; }
            public string Name { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Amount, AmountInCents and Percentage are independent strings. For example, an Amount
            /// of "5.00" is not checked against an AmountInCents of "500", and both may be set or
            /// both left null.
            /// </summary>
            public string Amount { get; set; }
            public string AmountInCents { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            /// <summary>
            /// StartDate and EndDate are plain text, so no ordering between them is enforced.
            /// </summary>
            public string StartDate { get; set; }
            public string EndDate { get; set; }
            public string Percentage { get; set; }
            /// <summary>
            /// Recurring, RecurringScheme and the three duration fields are copied separately, and
            /// nothing ties a duration to the recurring flag.
            /// </summary>
            public string Recurring { get; set; }
            public string RecurringScheme { get; set; }
            public string DurationPeriodCount { get; set; }
            public string DurationInterval { get; set; }
            public string DurationIntervalUnit { get; set; }
            public string AllowNegativeBalance { get; set; }
            public string ArchivedAt { get; set; }
            public string ConversionLimit { get; set; }
            /// <summary>
            /// Stackable and CompoundingStrategy are stored as given, with no check linking one to
            /// the other.
            /// </summary>
            public string Stackable { get; set; }
            public string CompoundingStrategy { get; set; }
            public string ExcludeMidPeriodAllocations { get; set; }
            public string DiscountType { get; set; }

            /// <summary>
            /// Used by the outer constructor's object initializer.
            /// </summary>
            public ChargifyCouponStructure()
            {
            }
        }

        /// <summary>
        /// Thirty-eight optional string arguments all default to null. Since every one is a string,
        /// a positional call that skips one shifts the rest into the wrong fields without a compile
        /// error.
        /// </summary>
        public ChargifyCoupon(string siteId = null, string siteName = null, string siteSubdomain = null, string siteCurrency = null, string siteSellerId = null, string siteRelationshipInvoicingEnabled = null, string siteCustomerHierarchyEnabled = null, string siteWhopaysEnabled = null, string siteWhopaysDefaultPayer = null, string siteDefaultPaymentCollectionMethod = null, string productFamilyId = null, string productFamilyName = null, string productFamilyDescription = null, string productFamilyHandle = null, string productFamilyAccountingCode = null, string couponId = null, string name = null, string code = null, string description = null, string amount = null, string amountInCents = null, string createdAt = null, string updatedAt = null, string startDate = null, string endDate = null, string percentage = null, string recurring = null, string recurringScheme = null, string durationPeriodCount = null, string durationInterval = null, string durationIntervalUnit = null, string allowNegativeBalance = null, string archivedAt = null, string conversionLimit = null, string stackable = null, string compoundingStrategy = null, string excludeMidPeriodAllocations = null, string discountType = null)
        {
            LogStructure = new ChargifyCouponStructure()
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
                CouponId = couponId,
                Name = name,
                Code = code,
                Description = description,
                Amount = amount,
                AmountInCents = amountInCents,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                StartDate = startDate,
                EndDate = endDate,
                Percentage = percentage,
                Recurring = recurring,
                RecurringScheme = recurringScheme,
                DurationPeriodCount = durationPeriodCount,
                DurationInterval = durationInterval,
                DurationIntervalUnit = durationIntervalUnit,
                AllowNegativeBalance = allowNegativeBalance,
                ArchivedAt = archivedAt,
                ConversionLimit = conversionLimit,
                Stackable = stackable,
                CompoundingStrategy = compoundingStrategy,
                ExcludeMidPeriodAllocations = excludeMidPeriodAllocations,
                DiscountType = discountType,
            };
        }

        /// <summary>
        /// Typed as the interface, so reaching a coupon field needs a cast to the nested structure.
        /// </summary>
        public ILogStructure LogStructure { get; }


        /// <summary>
        /// Reads LogStructure when called, so edits made through a cast after construction are
        /// included.
        /// </summary>
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
