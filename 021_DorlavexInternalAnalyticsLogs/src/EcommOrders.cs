/*
 * Carries one full order record as an ECOMM_ORDERS log with source "Ecomm". The record is held in
 * an EcommOrdersStructure of fifty-three string fields covering identifiers, notes, four future
 * charge groups, the Foc user group, subscription terms, component lists, revenue figures, signing
 * details and timestamps. A caller supplies either a ready structure or any subset of the
 * fifty-three optional strings. GetLogType and GetSource return the static fields, and
 * PayloadToString hands the structure to MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommOrders : INoOrganisationEventLog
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
        /// Keeps the given structure by reference. Changes made to it later are part of any payload
        /// produced after them, and a null argument leaves LogStructure null.
        /// </summary>
        public EcommOrders(EcommOrdersStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All fifty-three parameters are strings defaulting to null, and their order follows the
        /// property list below. A positional call that skips one shifts every later value into the
        /// wrong field, so named arguments are the workable way to call this. Amounts, rates,
        /// dates, quantities and yes/no style fields such as AllowManualPayments or
        /// SixMonthsUpfront are kept as text exactly as given. For example, "1.5" for
        /// UpfrontMultiplier stays "1.5", and "true" stays "true".
        /// </summary>
        public EcommOrders(string orderUuid = null, string repEmail = null, string status = null,
            string productId = null, string familyId = null, string customerReference = null,
            string internalNotes = null, string orderNotes = null, string discountNotes = null,
            string terminationNoticePeriod = null, string futureServicesAmount = null, string futureServicesDate = null,
            string futureServicesNotes = null, string futureImplementationAmount = null,
            string futureImplementationDate = null, string futureImplementationNotes = null,
            string futureTrainingAmount = null, string futureTrainingDate = null, string futureTrainingNotes = null,
            string futureMamplugAmount = null, string futureMamplugDate = null, string futureMAMplugNotes = null,
            string focUsersQty = null, string focUsersBillingPeriods = null,
            string focUsersRentalCostAfterExpire = null, string focUsersExpirationDate = null,
            string installationType = null, string allowManualPayments = null, string sixMonthsUpfront = null,
            string initialSubscriptionTerm = null, string contractTerm = null, string coupon = null,
            string currency = null, string site = null, string subscriptionStartDate = null,
            string customer = null, string components = null, string upfrontMultiplier = null,
            string postComponents = null, string upfrontComponents = null, string buyingGroup = null,
            string signupRevenue = null, string deferredRevenue = null, string recurringRevenue = null,
            string signedAt = null, string allowMultipleSignups = null,
            string attachments = null, string upfrontSubscriptionDeferredBy = null,
            string ongoingSubscriptionDeferredBy = null,
            string surchargeRate = null, string componentsNameOverride = null, string createdAt = null,
            string updatedAt = null)
        {
            // Each parameter is copied into the property of the same name, and no defaults are
            // filled in. Adding a field takes three matching edits: the property, the parameter
            // and this assignment. If the assignment is missing, the new field is null for every
            // entry built this way.
            LogStructure = new EcommOrdersStructure
            {
                OrderUuid = orderUuid,
                RepEmail = repEmail,
                Status = status,
                ProductId = productId,
                FamilyId = familyId,
                CustomerReference = customerReference,
                InternalNotes = internalNotes,
                OrderNotes = orderNotes,
                DiscountNotes = discountNotes,
                TerminationNoticePeriod = terminationNoticePeriod,
                FutureServicesAmount = futureServicesAmount,
                FutureServicesDate = futureServicesDate,
                FutureServicesNotes = futureServicesNotes,
                FutureImplementationAmount = futureImplementationAmount,
                FutureImplementationDate = futureImplementationDate,
                FutureImplementationNotes = futureImplementationNotes,
                FutureTrainingAmount = futureTrainingAmount,
                FutureTrainingDate = futureTrainingDate,
                FutureTrainingNotes = futureTrainingNotes,
                FutureMamplugAmount = futureMamplugAmount,
                FutureMamplugDate = futureMamplugDate,
                FutureMAMplugNotes = futureMAMplugNotes,
                FocUsersQty = focUsersQty,
                FocUsersBillingPeriods = focUsersBillingPeriods,
                FocUsersRentalCostAfterExpire = focUsersRentalCostAfterExpire,
                FocUsersExpirationDate = focUsersExpirationDate,
                InstallationType = installationType,
                AllowManualPayments = allowManualPayments,
                SixMonthsUpfront = sixMonthsUpfront,
                InitialSubscriptionTerm = initialSubscriptionTerm,
                ContractTerm = contractTerm,
                Coupon = coupon,
                Currency = currency,
                Site = site,
                SubscriptionStartDate = subscriptionStartDate,
                Customer = customer,
                Components = components,
                UpfrontMultiplier = upfrontMultiplier,
                PostComponents = postComponents,
                UpfrontComponents = upfrontComponents,
                BuyingGroup = buyingGroup,
                SignupRevenue = signupRevenue,
                DeferredRevenue = deferredRevenue,
                RecurringRevenue = recurringRevenue,
                SignedAt = signedAt,
                AllowMultipleSignups = allowMultipleSignups,
                Attachments = attachments,
                UpfrontSubscriptionDeferredBy = upfrontSubscriptionDeferredBy,
                OngoingSubscriptionDeferredBy = ongoingSubscriptionDeferredBy,
                SurchargeRate = surchargeRate,
                ComponentsNameOverride = componentsNameOverride,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt
            };
        }


        /// <summary>
        /// This is static and shared by all instances, and GetLogType returns its value at call
        /// time.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.ECOMM_ORDERS;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// Properties have public setters and no validation. The object can be changed after the
        /// entry is built, and its state at PayloadToString time is what gets passed on.
        /// </summary>
        public class EcommOrdersStructure : ILogStructure
        {
            public string OrderUuid { get; set; }
            public string RepEmail { get; set; }
            public string Status { get; set; }
            public string ProductId { get; set; }
            public string FamilyId { get; set; }
            public string CustomerReference { get; set; }
            public string InternalNotes { get; set; }
            public string OrderNotes { get; set; }
            public string DiscountNotes { get; set; }
            public string TerminationNoticePeriod { get; set; }
            /// <summary>
            /// Services, Implementation, Training and Mamplug each come as an Amount, Date and
            /// Notes triple. All twelve are independent strings, so an amount without a date, or
            /// the reverse, is accepted.
            /// </summary>
            public string FutureServicesAmount { get; set; }
            public string FutureServicesDate { get; set; }
            public string FutureServicesNotes { get; set; }
            public string FutureImplementationAmount { get; set; }
            public string FutureImplementationDate { get; set; }
            public string FutureImplementationNotes { get; set; }
            public string FutureTrainingAmount { get; set; }
            public string FutureTrainingDate { get; set; }
            public string FutureTrainingNotes { get; set; }
            public string FutureMamplugAmount { get; set; }
            public string FutureMamplugDate { get; set; }
            /// <summary>
            /// The casing differs from the two Mamplug siblings above. Any code that matches
            /// properties by name must use FutureMAMplugNotes exactly as written.
            /// </summary>
            public string FutureMAMplugNotes { get; set; }
            /// <summary>
            /// The four Foc user fields form one group: quantity, billing periods, cost after
            /// expiry and expiry date. All are held as text.
            /// </summary>
            public string FocUsersQty { get; set; }
            public string FocUsersBillingPeriods { get; set; }
            public string FocUsersRentalCostAfterExpire { get; set; }
            public string FocUsersExpirationDate { get; set; }
            public string InstallationType { get; set; }
            public string AllowManualPayments { get; set; }
            public string SixMonthsUpfront { get; set; }
            public string InitialSubscriptionTerm { get; set; }
            public string ContractTerm { get; set; }
            public string Coupon { get; set; }
            public string Currency { get; set; }
            public string Site { get; set; }
            public string SubscriptionStartDate { get; set; }
            /// <summary>
            /// Customer, Components, PostComponents, UpfrontComponents and Attachments are single
            /// strings. Any list or nested content must be turned into text by the caller before it
            /// reaches here.
            /// </summary>
            public string Customer { get; set; }
            public string Components { get; set; }
            public string UpfrontMultiplier { get; set; }
            public string PostComponents { get; set; }
            public string UpfrontComponents { get; set; }
            public string BuyingGroup { get; set; }
            /// <summary>
            /// The three revenue figures are separate strings. Nothing here checks that they add up
            /// or share a currency with Currency.
            /// </summary>
            public string SignupRevenue { get; set; }
            public string DeferredRevenue { get; set; }
            public string RecurringRevenue { get; set; }
            public string SignedAt { get; set; }
            public string AllowMultipleSignups { get; set; }
            public string Attachments { get; set; }
            public string UpfrontSubscriptionDeferredBy { get; set; }
            public string OngoingSubscriptionDeferredBy { get; set; }
            public string SurchargeRate { get; set; }
            public string ComponentsNameOverride { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
        }
    }
}
