/*
 * Notification entity and event type strings for CRM activities, attendees and owners.
 */
namespace Dorlavex.Master.Constants
{
    public static class Notifications
    {
        /// <summary>
        /// This nested EntityTypes shares its name with Dorlavex.Master.Constants.EntityTypes.
        /// Inside Notifications the nested class wins, so code elsewhere writes
        /// Notifications.EntityTypes to reach it.
        /// </summary>
        public static class EntityTypes
        {
            public const string CRM_ACTIVITY = "CRM_Activity";
            public const string CRM_ATTENDEE = "CRM_Attendee";
        }

        public static class EventTypes
        {
            public const string CRM_ATTENDEE_NEW = "CRM_Attendee_New";
            public const string CRM_ATTENDEE_REMOVED = "CRM_Attendee_Removed";
            public const string CRM_OWNER_NEW = "CRM_Owner_New";
            public const string CRM_OWNER_REMOVED = "CRM_Owner_Removed";
        }
    }
}
