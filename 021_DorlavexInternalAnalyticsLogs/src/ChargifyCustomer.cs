/*
 * Logs one customer, with the site it belongs to, as an INoOrganisationEventLog. The structure
 * declares its own copy of the ten site fields also found in the component and coupon structures,
 * then adds contact, address, portal and tax fields. Either constructor sets the get-only
 * LogStructure once, and PayloadToString hands it to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ChargifyCustomer : INoOrganisationEventLog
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
        /// Shared static, so every customer event reports this tag, and reassigning it affects
        /// existing instances.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CHARGIFY_CUSTOMER;
        public static string Source = "Chargify";

        /// <summary>
        /// Stores the given reference without copying. A bare null literal binds to this overload
        /// and leaves LogStructure null.
        /// </summary>
        public ChargifyCustomer(ChargifyCustomerStructure properties)
        {
            LogStructure = properties;
        }

        public class ChargifyCustomerStructure : ILogStructure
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
            public string CustomerId { get; set; }
            /// <summary>
            /// Name, email, phone and address fields are stored exactly as passed; this class does
            /// no masking, trimming or validation before the payload is built.
            /// </summary>
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            /// <summary>
            /// CcEmails is one string, so several addresses must already be joined by the caller;
            /// nothing here splits them.
            /// </summary>
            public string CcEmails { get; set; }
            public string Organization { get; set; }
            public string Reference { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            public string Address { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            /// <summary>
            /// State and StateName, like Country and CountryName, are set separately, so a code and
            /// its display name are not kept consistent.
            /// </summary>
            public string State { get; set; }
            public string StateName { get; set; }
            public string Zip { get; set; }
            public string Country { get; set; }
            public string CountryName { get; set; }
            public string Phone { get; set; }
            /// <summary>
            /// Verified, TaxExempt and the portal timestamps are text, so values such as "true" and
            /// "True" are not normalised.
            /// </summary>
            public string Verified { get; set; }
            public string PortalCustomerCreatedAt { get; set; }
            public string PortalInviteLastSentAt { get; set; }
            public string PortalInviteLastAcceptedAt { get; set; }
            public string TaxExempt { get; set; }
            public string VatNumber { get; set; }
            /// <summary>
            /// ParentId is a plain string with no lookup; it is not checked against any CustomerId.
            /// </summary>
            public string ParentId { get; set; }
            public string Locale { get; set; }

            /// <summary>
            /// Required by the outer constructor's object initializer.
            /// </summary>
            public ChargifyCustomerStructure()
            {
            }
        }

        /// <summary>
        /// Thirty-six optional strings default to null. A positional call that drops or swaps one
        /// still compiles and misplaces later fields, so name the arguments.
        /// </summary>
        public ChargifyCustomer(string siteId = null, string siteName = null, string siteSubdomain = null, string siteCurrency = null, string siteSellerId = null, string siteRelationshipInvoicingEnabled = null, string siteCustomerHierarchyEnabled = null, string siteWhopaysEnabled = null, string siteWhopaysDefaultPayer = null, string siteDefaultPaymentCollectionMethod = null, string customerId = null, string firstName = null, string lastName = null, string email = null, string ccEmails = null, string organization = null, string reference = null, string createdAt = null, string updatedAt = null, string address = null, string address2 = null, string city = null, string state = null, string stateName = null, string zip = null, string country = null, string countryName = null, string phone = null, string verified = null, string portalCustomerCreatedAt = null, string portalInviteLastSentAt = null, string portalInviteLastAcceptedAt = null, string taxExempt = null, string vatNumber = null, string parentId = null, string locale = null)
        {
            LogStructure = new ChargifyCustomerStructure()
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
                CustomerId = customerId,
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                CcEmails = ccEmails,
                Organization = organization,
                Reference = reference,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                Address = address,
                Address2 = address2,
                City = city,
                State = state,
                StateName = stateName,
                Zip = zip,
                Country = country,
                CountryName = countryName,
                Phone = phone,
                Verified = verified,
                PortalCustomerCreatedAt = portalCustomerCreatedAt,
                PortalInviteLastSentAt = portalInviteLastSentAt,
                PortalInviteLastAcceptedAt = portalInviteLastAcceptedAt,
                TaxExempt = taxExempt,
                VatNumber = vatNumber,
                ParentId = parentId,
                Locale = locale,
            };
        }

        /// <summary>
        /// Exposed as the interface; cast to the nested structure to read customer fields.
        /// </summary>
        public ILogStructure LogStructure { get; }


        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
