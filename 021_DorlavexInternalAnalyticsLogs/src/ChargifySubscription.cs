/*
 * Captures one subscription snapshot as a log entry, storing every field in a nested structure as
 * a string, from state and revenue to trial, cancellation and coupon details. A constructor either
 * adopts a caller-built structure or builds one from named optional arguments, and the resulting
 * reference stays fixed for the instance's lifetime. GetLogType and GetSource return shared static
 * values, and PayloadToString passes the structure to MetricsLogger.PayloadToString. Nothing here
 * validates, parses or cross-checks field values, so consistency between related fields rests
 * entirely with whoever fills them.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Each instance carries only the structure reference.
    /// </summary>
    public class ChargifySubscription : INoOrganisationEventLog
    {
        /// <summary>
        /// A public static field without readonly: one assignment changes GetLogType for every
        /// subscription entry.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_SUBSCRIPTION;
        /// <summary>
        /// GetSource reads this afresh on each call.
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
        public class ChargifySubscriptionStructure : ILogStructure
        {
            /// <summary>
            /// The site fields repeat the same set found in the product, statement and transaction
            /// structures.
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
            /// SubscriptionId, CustomerId and ProductId are kept as independent strings, with no
            /// lookup or format check.
            /// </summary>
            public string SubscriptionId { get; set; }
            public string CustomerId { get; set; }
            public string ProductId { get; set; }
            /// <summary>
            /// State and PreviousState are free text. No allowed set of states and no transition
            /// rule is enforced, so a State equal to PreviousState is stored unchanged.
            /// </summary>
            public string State { get; set; }
            /// <summary>
            /// BalanceInCents, TotalRevenueInCents and ProductPriceInCents hold cent counts as
            /// text. For example, "-250" is kept as the string "-250", with no sign or numeric
            /// check.
            /// </summary>
            public string BalanceInCents { get; set; }
            public string TotalRevenueInCents { get; set; }
            public string ProductPriceInCents { get; set; }
            public string ProductVersionNumber { get; set; }
            /// <summary>
            /// Period and assessment times are strings with no ordering check, so a
            /// CurrentPeriodStartedAt later than CurrentPeriodEndsAt is accepted.
            /// </summary>
            public string CurrentPeriodEndsAt { get; set; }
            public string NextAssessmentAt { get; set; }
            /// <summary>
            /// Trial start and end are independent, so either may be null while the other is set.
            /// </summary>
            public string TrialStartedAt { get; set; }
            public string TrialEndedAt { get; set; }
            public string ActivatedAt { get; set; }
            public string ExpiresAt { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            /// <summary>
            /// The cancellation fields are not tied together: CanceledAt, DelayedCancelAt and
            /// ScheduledCancellationAt may all be set, all be null, or appear in any mix.
            /// </summary>
            public string CancellationMessage { get; set; }
            public string CancellationMethod { get; set; }
            /// <summary>
            /// CancelAtEndOfPeriod is text rather than bool, so its value is kept exactly as
            /// passed.
            /// </summary>
            public string CancelAtEndOfPeriod { get; set; }
            public string CanceledAt { get; set; }
            public string CurrentPeriodStartedAt { get; set; }
            public string PreviousState { get; set; }
            public string SignupPaymentId { get; set; }
            /// <summary>
            /// SignupRevenue is stored as an unparsed string like the cent fields; this class
            /// applies no unit to it.
            /// </summary>
            public string SignupRevenue { get; set; }
            public string DelayedCancelAt { get; set; }
            /// <summary>
            /// CouponCode, CouponUseCount and CouponUsesAllowed are not compared, so a use count
            /// above the allowed count is stored as given.
            /// </summary>
            public string CouponCode { get; set; }
            public string PaymentCollectionMethod { get; set; }
            /// <summary>
            /// SnapDay and NetTerms are strings, so a numeric day or term count arrives as text.
            /// </summary>
            public string SnapDay { get; set; }
            public string ReasonCode { get; set; }
            public string ReceivesInvoiceEmails { get; set; }
            public string NetTerms { get; set; }
            public string Reference { get; set; }
            public string PaymentType { get; set; }
            public string ReferralCode { get; set; }
            /// <summary>
            /// NextProductId, NextProductHandle and NextProductPricePointId are separate values;
            /// setting one leaves the others null unless they are also passed.
            /// </summary>
            public string NextProductId { get; set; }
            public string CouponUseCount { get; set; }
            public string CouponUsesAllowed { get; set; }
            public string StoredCredentialTransactionId { get; set; }
            public string NextProductHandle { get; set; }
            /// <summary>
            /// OnHoldAt and AutomaticallyResumeAt are independent time strings with no ordering
            /// rule.
            /// </summary>
            public string OnHoldAt { get; set; }
            public string ScheduledCancellationAt { get; set; }
            public string PrepaidDunning { get; set; }
            public string AutomaticallyResumeAt { get; set; }
            public string OfferId { get; set; }
            public string PayerId { get; set; }
            public string ProductPricePointId { get; set; }
            public string NextProductPricePointId { get; set; }
            /// <summary>
            /// Currency sits beside the site-level SiteCurrency; both are kept, and nothing
            /// requires them to match.
            /// </summary>
            public string Currency { get; set; }
        }
        /// <summary>
        /// Adopts the given object by reference, so edits made to it afterwards show up in this
        /// entry's payload. A null argument is stored as null.
        /// </summary>
        public ChargifySubscription(ChargifySubscriptionStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// All parameters are optional and default to null, so new
        /// ChargifySubscription(subscriptionId: "9", state: "active") sets exactly those two
        /// properties. Since every parameter is a string, a positional call maps purely by
        /// position, and adding a parameter anywhere but the end moves later arguments without a
        /// compiler error.
        /// </summary>
        public ChargifySubscription(string siteId = default(string), string siteName = default(string), string siteSubdomain = default(string), string siteCurrency = default(string), string siteSellerId = default(string), string siteRelationshipInvoicingEnabled = default(string), string siteCustomerHierarchyEnabled = default(string), string siteWhopaysEnabled = default(string), string siteWhopaysDefaultPayer = default(string), string siteDefaultPaymentCollectionMethod = default(string), string subscriptionId = default(string), string customerId = default(string), string productId = default(string), string state = default(string), string balanceInCents = default(string), string totalRevenueInCents = default(string), string productPriceInCents = default(string), string productVersionNumber = default(string), string currentPeriodEndsAt = default(string), string nextAssessmentAt = default(string), string trialStartedAt = default(string), string trialEndedAt = default(string), string activatedAt = default(string), string expiresAt = default(string), string createdAt = default(string), string updatedAt = default(string), string cancellationMessage = default(string), string cancellationMethod = default(string), string cancelAtEndOfPeriod = default(string), string canceledAt = default(string), string currentPeriodStartedAt = default(string), string previousState = default(string), string signupPaymentId = default(string), string signupRevenue = default(string), string delayedCancelAt = default(string), string couponCode = default(string), string paymentCollectionMethod = default(string), string snapDay = default(string), string reasonCode = default(string), string receivesInvoiceEmails = default(string), string netTerms = default(string), string reference = default(string), string paymentType = default(string), string referralCode = default(string), string nextProductId = default(string), string couponUseCount = default(string), string couponUsesAllowed = default(string), string storedCredentialTransactionId = default(string), string nextProductHandle = default(string), string onHoldAt = default(string), string scheduledCancellationAt = default(string), string prepaidDunning = default(string), string automaticallyResumeAt = default(string), string offerId = default(string), string payerId = default(string), string productPricePointId = default(string), string nextProductPricePointId = default(string), string currency = default(string))
        {
            // Creates a new structure per call; each parameter goes to the property of the same
            // name, ending with Currency.
            this.LogStructure = new ChargifySubscriptionStructure()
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
                SubscriptionId = subscriptionId,
                CustomerId = customerId,
                ProductId = productId,
                State = state,
                BalanceInCents = balanceInCents,
                TotalRevenueInCents = totalRevenueInCents,
                ProductPriceInCents = productPriceInCents,
                ProductVersionNumber = productVersionNumber,
                CurrentPeriodEndsAt = currentPeriodEndsAt,
                NextAssessmentAt = nextAssessmentAt,
                TrialStartedAt = trialStartedAt,
                TrialEndedAt = trialEndedAt,
                ActivatedAt = activatedAt,
                ExpiresAt = expiresAt,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                CancellationMessage = cancellationMessage,
                CancellationMethod = cancellationMethod,
                CancelAtEndOfPeriod = cancelAtEndOfPeriod,
                CanceledAt = canceledAt,
                CurrentPeriodStartedAt = currentPeriodStartedAt,
                PreviousState = previousState,
                SignupPaymentId = signupPaymentId,
                SignupRevenue = signupRevenue,
                DelayedCancelAt = delayedCancelAt,
                CouponCode = couponCode,
                PaymentCollectionMethod = paymentCollectionMethod,
                SnapDay = snapDay,
                ReasonCode = reasonCode,
                ReceivesInvoiceEmails = receivesInvoiceEmails,
                NetTerms = netTerms,
                Reference = reference,
                PaymentType = paymentType,
                ReferralCode = referralCode,
                NextProductId = nextProductId,
                CouponUseCount = couponUseCount,
                CouponUsesAllowed = couponUsesAllowed,
                StoredCredentialTransactionId = storedCredentialTransactionId,
                NextProductHandle = nextProductHandle,
                OnHoldAt = onHoldAt,
                ScheduledCancellationAt = scheduledCancellationAt,
                PrepaidDunning = prepaidDunning,
                AutomaticallyResumeAt = automaticallyResumeAt,
                OfferId = offerId,
                PayerId = payerId,
                ProductPricePointId = productPricePointId,
                NextProductPricePointId = nextProductPricePointId,
                Currency = currency
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Builds the payload from LogStructure at call time, so it follows the structure's current
        /// contents; nothing is cached.
        /// </summary>
        public string PayloadToString()
        {
            // Passes the structure as ILogStructure, the property's declared type.
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
