/*
 * Records one engagement as a log entry of eighteen strings, from timing and ownership to the ids
 * of the linked contact, company and deal and the engagement's text. The structure is passed in or
 * built from named arguments, and PayloadToString relies on MetricsLogger.PayloadToString for the
 * text.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotEngagement : INoOrganisationEventLog
    {
        /// <summary>
        /// Timestamp, CreatedAt, LastUpdated and CompletionDate are separate strings with no format
        /// imposed. ContactId, CompanyId and DealId are each a single id string, unchecked against
        /// any other record.
        /// </summary>
        public class HubspotEngagementStructure : ILogStructure
        {
            public string Timestamp { get; set; }
            public string CreatedAt { get; set; }
            public string LastUpdated { get; set; }
            public string EngagementId { get; set; }
            public string EngagementType { get; set; }
            public string BodyPreview { get; set; }
            public string OwnerId { get; set; }
            public string Active { get; set; }
            public string ContactId { get; set; }
            public string CompanyId { get; set; }
            public string DealId { get; set; }
            public string IsPrimaryEngagement { get; set; }
            public string Status { get; set; }
            public string Disposition { get; set; }
            public string CompletionDate { get; set; }
            public string Title { get; set; }
            public string Subject { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Returns the shared static LogType as it is at call time.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }
        
        public static TypeEnum LogType = TypeEnum.HUBSPOT_ENGAGEMENT;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Keeps the given structure by reference, without copying it or checking for null.
        /// </summary>
        public HubspotEngagement(HubspotEngagement.HubspotEngagementStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Each parameter defaults to null, so any field not supplied stays null. Title, Subject
        /// and Text come last, so positional callers must supply every earlier argument to reach
        /// them.
        /// </summary>
        public HubspotEngagement(string  timestamp = null, string createdAt = null, string lastUpdated = null, string engagementId = null, string engagementType = null, string bodyPreview = null, string ownerId = null, string active = null, string contactId = null, string companyId = null, string dealId = null, string isPrimaryEngagement = null, string status = null, string disposition = null, string completionDate = null, string title = null, string subject = null, string text = null)
        {
            LogStructure = new HubspotEngagementStructure { Timestamp = timestamp,CreatedAt = createdAt,LastUpdated = lastUpdated,EngagementId = engagementId,EngagementType = engagementType,BodyPreview = bodyPreview,OwnerId = ownerId,Active = active,ContactId = contactId,CompanyId = companyId,DealId = dealId,IsPrimaryEngagement = isPrimaryEngagement,Status = status,Disposition = disposition,CompletionDate = completionDate,Title = title,Subject = subject,Text = text};
        }
        
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
