/*
 * Builds the data object used for CRM activity notification emails and API output. Both public
 * factories start from a base template. It loads the activity, its parent and the time zone of the
 * user named in the app context. When an application URL is known, it also builds absolute links
 * to the activity and to its parent. Each factory then adds localized message text and, for events
 * that are not removals, the start and end times in that time zone.
 */
using Dorlavex.CRM;
using Dorlavex.CRM.Models;
using Dorlavex.Master.Models;
using Dorlavex.Models.CRM;
using System;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;

namespace Dorlavex.Models.Notifications.CRM {
    public class CRMNotificationTemplate {
        private Activity Activity { get; set; }

        public string ChangeMessage { get; set; }
        public string EntityName { get; set; }
        public string EntityURL { get; set; }
        public object FormattedTimeValues { get; set; }
        public string Message { get; set; }
        public string ParentName { get; set; }
        public string ParentURL { get; set; }
        private TimeZoneInfo Timezone { get; set; }

        public static CRMNotificationTemplate CreateAttendeeChangeTemplate(AppContext appContext, ApiNotification apiNotification) {
            var template = GenerateBaseActivityTemplate(appContext, apiNotification);

            // The message is the event's language entry formatted with the modifying user's name
            // as argument 0.
            var modifiedByUserName = appContext.Master.Users.WithoutAuth_GetByID(template.Activity.ModifiedByID).Name;
            template.Message = string.Format(NotificationUtilities.EventTypeToMessageLanguageEntry(apiNotification.EventType), modifiedByUserName);

            // Removal notices omit times. Other events format Start and End, and both must have
            // values or .Value throws.
            if (apiNotification.EventType != "CRM_Attendee_Removed") {
                template.GenerateFormattedStartAndEndTimes("g");
            }

            return template;
        }

        public static CRMNotificationTemplate CreateOwnerChangeTemplate(AppContext appContext, ApiNotification apiNotification) {
            var template = GenerateBaseActivityTemplate(appContext, apiNotification);

            var activityType = appContext.CRM.ActivityTypes.GetByID(template.Activity.TypeID).Name;

            var modifiedByUserName = appContext.Master.Users.WithoutAuth_GetByID(template.Activity.ModifiedByID).Name;

            // Here the format argument is the activity type name. The modifier's name goes into
            // ChangeMessage instead.
            template.Message = string.Format(NotificationUtilities.EventTypeToMessageLanguageEntry(apiNotification.EventType), activityType);
            template.ChangeMessage = string.Format(Language.ChangeMadeBy_, modifiedByUserName);

            if (apiNotification.EventType != "CRM_Owner_Removed") {
                template.GenerateFormattedStartAndEndTimes("g");
            }

            return template;
        }

        private static CRMNotificationTemplate GenerateBaseActivityTemplate(AppContext appContext, ApiNotification apiNotification) {
            var templateModel = new CRMNotificationTemplate();

            // EntityID.Value throws if the notification has no entity ID.
            var activity = appContext.CRM.Activities.GetByID(apiNotification.EntityID.Value, true, true);
            // The time zone comes from the user named by appContext.Username.
            var timezone = appContext.Master.Users.WithoutAuth_GetByUserName(appContext.Username).TimeZoneInfo;

            // Validate parentID for getting parentType in case of bad queries
            var parent = CRMUtilities.GetActivityParent(activity.ParentID.Value, appContext.CRM);

            // Get parentType and generate new URLs
            var parentType = appContext.CRM.EFContactHelper.GetContactType(parent.ID);
            var subdomain = appContext.ApplicationUrl;

            // Without an application URL the link fields stay null. With one, each relative entity
            // path is resolved against it as the base URI.
            if (!string.IsNullOrEmpty(subdomain)) {
                // Generate new URLs for Email template
                templateModel.EntityURL = new Uri(new Uri(subdomain), CRMUtilities.GenerateRelativeUriForEntity("Activity", activity.ID)).ToString();
                templateModel.ParentURL = new Uri(new Uri(subdomain), CRMUtilities.GenerateRelativeUriForEntity(parentType, parent.ID)).ToString();
            }

            templateModel.Activity = activity;
            templateModel.ParentName = parent.Name;
            templateModel.EntityName = activity.Subject;
            templateModel.Timezone = timezone;

            return templateModel;
        }

        private void GenerateFormattedStartAndEndTimes(string format = "g") {
            // Start and End are treated as UTC and shown in the user's zone. The default "g"
            // format is the general short date plus short time pattern.
            var start = Language.Starts + ": " + TimeZoneInfo.ConvertTimeFromUtc(Activity.Start.Value, Timezone).ToString(format);
            var end = Language.Ends + ": " + TimeZoneInfo.ConvertTimeFromUtc(Activity.End.Value, Timezone).ToString(format);

            FormattedTimeValues = new {
                Start = start,
                End = end
            };
        }
    }
}
