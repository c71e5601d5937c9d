using System.Collections.Generic;

namespace Dorlavex.CRM.Constants
{
    /// <summary>
    /// Names and values the CRM stores in its database and shares with the pages (through the
    /// constants script, which lists each nested class as a dictionary).
    /// </summary>
    public static class CRMConstants
    {
        /// <summary>
        /// Text values read as true when a sync column is merged into a bit column.
        /// </summary>
        public static readonly IReadOnlyList<string> PositiveSqlBitDataTypeValues = new[] { "1", "true", "t", "yes", "y", "on" };

        /// <summary>
        /// Text values read as false when a sync column is merged into a bit column.
        /// </summary>
        public static readonly IReadOnlyList<string> NegativeSqlBitDataTypeValues = new[] { "0", "false", "f", "no", "n", "off" };

        /// <summary>
        /// Icon names of the contact types and the activity types.
        /// </summary>
        public static readonly Dictionary<string, string> Icons = new Dictionary<string, string>
        {
            { "Account", "account" },
            { "Contact", "contact" },
            { "Lead", "user" },
            { "Activity", "task" },
            { "Campaign", "campaign" },
            { "Business Note", "note" },
            { "Phone Log", "phone2" },
            { "Task", "task" },
            { "Meeting", "calendar" },
            { "Appointment", "calendar" },
            { "Personal Appointment", "calendar" },
            { "Email", "email" },
            { "User", "share" }
        };

        /// <summary>
        /// The [Activity_Type] names the activity rules recognise.
        /// </summary>
        public static class ActivityTypes
        {
            public const string BUSINESS_NOTE = "Business Note";
            public const string EMAIL = "Email";
            public const string MEETING = "Meeting";
            public const string PERSONAL_APPOINTMENT = "Personal Appointment";
            public const string PHONE_LOG = "Phone Log";
            public const string TASK = "Task";
        }

        /// <summary>
        /// The values of [Contact].[Type].
        /// </summary>
        public static class ContactTypes
        {
            public const string ACCOUNT = "Account";
            public const string CONTACT = "Contact";
            public const string LEAD = "Lead";
        }

        /// <summary>
        /// The name prefixes offered for leads and contacts.
        /// </summary>
        public static class Prefixes
        {
            public const string DR = "Dr";
            public const string MISS = "Miss";
            public const string MR = "Mr";
            public const string MRS = "Mrs";
            public const string MS = "Ms";
            public const string PROF = "Prof";
        }

        /// <summary>
        /// The values of [Update].[Status].
        /// </summary>
        public static class UpdateStatuses
        {
            public const string CANCELLED = "Cancelled";
            public const string DONE = "Done";
            public const string FAILED = "Failed";
            public const string IN_PROGRESS = "In Progress";
            public const string QUEUED = "Queued";
            public const string SCHEDULED = "Scheduled";
        }

        /// <summary>
        /// The titles of the [LogUpdate] entries an update writes.
        /// </summary>
        public static class UpdateLogTitles
        {
            public const string CANCELLED = "Cancelled";
            public const string DATA_TRANSFER = "Data Transfer";
            public const string DONE = "Done";
            public const string DUPLICATE_VALUES = "Duplicate Values";
            public const string FAILED = "Failed";
            public const string ITEM_PROCESSED = "Item Processed";
            public const string ITEM_PROCESSING = "Item Processing";
            public const string START = "Start";
            public const string UPDATE_TYPE = "Update Type";
        }

        /// <summary>
        /// Names of the view that joins an entity type's custom tables onto its base table, and of
        /// the sync item that reads it.
        /// </summary>
        public static class CustomisationViews
        {
            public static string CustomCRMViewName(string entityType) => $"Custom_{entityType}_View";

            public static string CustomSyncItemName(string entityType) => $"{entityType} Custom Fields";
        }
    }
}
