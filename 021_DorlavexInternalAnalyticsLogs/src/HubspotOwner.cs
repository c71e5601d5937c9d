/*
 * Wraps one HubSpot owner record as an event-log entry. The nested structure holds the owner's
 * ids, name, email, timestamps and archived flag as strings. Either constructor sets it once, and
 * PayloadToString turns it into text.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotOwner : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.HUBSPOT_OWNER;
        public static string Source = "HubSpot";

        /// <summary>
        /// OwnerId and UserId are distinct identifiers held side by side. The timestamps and
        /// Archived are text, not parsed dates or a bool.
        /// </summary>
        public class HubspotOwnerStructure : ILogStructure
        {
            public string OwnerId { get; set; }
            public string Email { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string UserId { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            public string Archived { get; set; }
        }

        public TypeEnum GetLogType() => LogType;
        public string GetSource() => Source;

        /// <summary>
        /// Keeps the caller's structure object itself, so later changes to it show in the payload.
        /// </summary>
        public HubspotOwner(HubspotOwnerStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Arguments are optional, and any left out leaves its property null.
        /// </summary>
        public HubspotOwner(
            string ownerId = null,
            string email = null,
            string firstName = null,
            string lastName = null,
            string userId = null,
            string createdAt = null,
            string updatedAt = null,
            string archived = null)
        {
            LogStructure = new HubspotOwnerStructure
            {
                OwnerId = ownerId,
                Email = email,
                FirstName = firstName,
                LastName = lastName,
                UserId = userId,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                Archived = archived,
            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);
    }
}
