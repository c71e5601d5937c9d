/*
 * Extends a notification with a Data payload built for CRM event types. ContextToApi copies the
 * stored notification's properties, then chooses a template builder by event type. Attendee
 * changes and owner changes each have their own builder, and any other event type throws
 * ArgumentException.
 */
using Dorlavex.MultiLingual;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Models;
using Dorlavex.Models.Notifications.CRM;
using Shared.Extensions;
using System;

namespace Dorlavex.Models.Notifications {
    public class ApiNotification : Notification {
        public object Data { get; set; }

        public static ApiNotification ContextToApi(AppContext appContext, Notification notification) {
            var apiNotification = new ApiNotification();

            // Base properties are copied first because the template builders read EventType and
            // EntityID from the copy.
            apiNotification.CopyProperties(notification);

            switch (apiNotification.EventType) {
                case "CRM_Attendee_New":
                case "CRM_Attendee_Removed":
                    apiNotification.Data = CRMNotificationTemplate.CreateAttendeeChangeTemplate(appContext, apiNotification);
                    break;
                case "CRM_Owner_New":
                case "CRM_Owner_Removed":
                    apiNotification.Data = CRMNotificationTemplate.CreateOwnerChangeTemplate(appContext, apiNotification);
                    break;
                default:
                    throw new ArgumentException("Could not recognize event type: " + notification.EventType);
            }

            return apiNotification;
        }
    }
}
