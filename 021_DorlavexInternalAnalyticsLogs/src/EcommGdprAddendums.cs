/*
 * Carries one GDPR addendum record as an ECOMM_GDPR_ADDENDUM log with source "Ecomm". The record
 * holds identifiers, contact fields, an envelope id, the recipient view link, a last update value
 * and a status. Construction fills or adopts an EcommGdprAddendumsStructure. The interface methods
 * then return the static type and source, and the payload text comes from
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommGdprAddendums : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public EcommGdprAddendums(EcommGdprAddendumsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// There are twelve optional string parameters, and omitted ones stay null. OrderId,
        /// RecipientViewUrl and RecipientLastUpdated are stored as text with no format check.
        /// </summary>
        public EcommGdprAddendums(string gdprUuid = null, string debtorId = null, string customerGroup = null,
            string firstName = null, string lastName = null, string email = null, string companyName = null,
            string envelopeId = null, string orderId = null, string recipientViewUrl = null,
            string recipientLastUpdated = null, string status = null)
        {
            // The mapping is one to one by name. Parameter and property order match, which keeps
            // this block easy to compare when a field is added.
            LogStructure = new EcommGdprAddendumsStructure
            {
                GdprUuid = gdprUuid,
                DebtorId = debtorId,
                CustomerGroup = customerGroup,
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                CompanyName = companyName,
                EnvelopeId = envelopeId,
                OrderId = orderId,
                RecipientViewUrl = recipientViewUrl,
                RecipientLastUpdated = recipientLastUpdated,
                Status = status
            };
        }


        public static TypeEnum LogType = TypeEnum.ECOMM_GDPR_ADDENDUM;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// Fields are plain settable strings. Status is free text, so any set of status values is
        /// decided by whoever fills it.
        /// </summary>
        public class EcommGdprAddendumsStructure : ILogStructure
        {
            public string GdprUuid { get; set; }
            public string DebtorId { get; set; }
            public string CustomerGroup { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string CompanyName { get; set; }
            public string EnvelopeId { get; set; }
            public string OrderId { get; set; }
            public string RecipientViewUrl { get; set; }
            public string RecipientLastUpdated { get; set; }
            public string Status { get; set; }
        }
    }
}
