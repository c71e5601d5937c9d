/*
 * Wraps one HubSpot marketing-email record as an event-log entry. The nested structure keeps five
 * campaign and name fields as strings, and a constructor fills LogStructure once. PayloadToString
 * turns that structure into text, while GetLogType and GetSource return shared static values.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotMarketingEmails : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.HUBSPOT_MARKETING_EMAILS;
        public static string Source = "HubSpot";

        /// <summary>
        /// Campaign, CampaignName and PrimaryEmailCampaignId are separate strings, and nothing
        /// checks that they agree with CampaignId.
        /// </summary>
        public class HubspotMarketingEmailsStructure : ILogStructure
        {
            public string CampaignId { get; set; }
            public string Campaign { get; set; }
            public string CampaignName { get; set; }
            public string Name { get; set; }
            public string PrimaryEmailCampaignId { get; set; }
        }

        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        public HubspotMarketingEmails(HubspotMarketingEmailsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All five arguments default to null, so calling it with none gives an all-null structure.
        /// </summary>
        public HubspotMarketingEmails(
            string campaignId = null,
            string campaign = null,
            string campaignName = null,
            string name = null,
            string primaryEmailCampaignId = null)
        {
            LogStructure = new HubspotMarketingEmailsStructure
            {
                CampaignId = campaignId,
                Campaign = campaign,
                CampaignName = campaignName,
                Name = name,
                PrimaryEmailCampaignId = primaryEmailCampaignId,
            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);
    }
}
