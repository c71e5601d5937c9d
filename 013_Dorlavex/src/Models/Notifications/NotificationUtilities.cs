/*
 * Turns CRM activity changes into stored notifications and queued emails, and maps event types to
 * localized subject and message entries. Each Process method first drops cases that need no
 * notice: activities without a parent, and changes made by the person who would be notified. It
 * then records a notification and its user link through CreateNotificationForUser. The new ID, the
 * subdomain and the recipient go to the email queue. Any failure in that step is logged and
 * swallowed, so the calling CRM operation is not interrupted.
 */
using Dorlavex.MultiLingual;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.CRM.Models;
using Dorlavex.Master.Models;
using Dorlavex.Master.Contexts;
using Dorlavex.Hangfire;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.App.Session;
using Dorlavex.SharedModels;
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.Notifications {
    /// <summary>
    /// Contains lookups for event types to Language entries
    /// </summary>
    public class NotificationUtilities : INotificationUtilities {
        public NotificationUtilities(
            ICRMEmail hangfireCRM,
            INotificationContext notificationContext,
            IUserNotificationContext userNotificationContext,
            IApplicationErrorLogger logErrorLogger,
            ISubdomainProvider subdomainProvider,
            IAuthorisationRequestor authorisationRequestor
        ) {
            HangfireCRM = hangfireCRM;
            NotificationContext = notificationContext;
            UserNotificationContext = userNotificationContext;
            LogErrorLogger = logErrorLogger;
            SubdomainProvider = subdomainProvider;
            AuthorisationRequestor = authorisationRequestor;
        }

        private ICRMEmail HangfireCRM { get; }
        private INotificationContext NotificationContext { get; }
        private IUserNotificationContext UserNotificationContext { get; }
        private IApplicationErrorLogger LogErrorLogger { get; }
        private ISubdomainProvider SubdomainProvider { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        /// <summary>
        /// Keyed by event type. Unknown types throw ArgumentException rather than
        /// KeyNotFoundException, and a null eventType throws from ContainsKey.
        /// </summary>
        public static string EntityTypeToEmailSubjectLanguageEntry(string eventType) {
            var dict = new Dictionary<string, string>() {
                { "CRM_Attendee_New", Language.MeetingInviteUpdate },
                { "CRM_Attendee_Removed", Language.MeetingInviteUpdate },
                { "CRM_Owner_New", Language.ActivityOwnerUpdate },
                { "CRM_Owner_Removed", Language.ActivityOwnerUpdate }
            };

            if (!dict.ContainsKey(eventType)) {
                throw new ArgumentException("Could not convert type '" + eventType + "' to an equivalent Language entry.");
            }

            return dict[eventType];
        }

        /// <summary>
        /// Accepts the same event types and fails the same way as the subject lookup.
        /// CRMNotificationTemplate uses the returned entry as a string.Format pattern.
        /// </summary>
        public static string EventTypeToMessageLanguageEntry(string eventType) {
            var dict = new Dictionary<string, string>() {
                { "CRM_Attendee_New", Language._HasInvitedYouToThisMeeting },
                { "CRM_Attendee_Removed", Language._HasRemovedYouFromThisMeeting },
                { "CRM_Owner_New", Language.YouAreTheNewOwnerOfThis_ },
                { "CRM_Owner_Removed", Language.YouAreNoLongerTheOwnerOfThis_ }
            };

            if (!dict.ContainsKey(eventType)) {
                throw new ArgumentException("Could not convert type '" + eventType + "' to an equivalent Language entry.");
            }

            return dict[eventType];
        }

        public void ProcessNewCRMActivity(Activity activity) {
            var owner = activity.OwnerID;
            // No notice goes out when the current user is the owner or the activity has no parent.
            // Building the template for a parentless activity would throw on ParentID.Value.
            if (AuthorisationRequestor.ID == owner || !activity.ParentID.HasValue) {
                return;
            }

            try {
                // The notification is stored before enqueueing because the email job receives its
                // ID.
                var notificationID = CreateNotificationForUser("CRM_Activity", activity.ID, "CRM_Owner_New", owner);
                HangfireCRM.EnqueueNotificationEmail(SubdomainProvider.Subdomain, notificationID, owner);
            }
            catch (Exception ex) {
                LogErrorLogger.LogException(ex, "EXCEPTION");
            }
        }

        public void ProcessNewCRMAttendee(Activity activity, Attendee attendee) {
            if (!attendee.UserID.HasValue || !activity.ParentID.HasValue) {
                return;
            }

            var attendeeID = attendee.UserID.Value;
            if (AuthorisationRequestor.ID == attendeeID) {
                return;
            }

            try {
                // The entity is the attendee's ActivityID, not activity.ID.
                var notificationID = CreateNotificationForUser("CRM_Activity", attendee.ActivityID, "CRM_Attendee_New", attendeeID);
                HangfireCRM.EnqueueNotificationEmail(SubdomainProvider.Subdomain, notificationID, attendeeID);
            }
            catch (Exception ex) {
                LogErrorLogger.LogException(ex, "EXCEPTION");
            }
        }

        public void ProcessUpdatedCRMActivity(Activity existingActivity, Activity updatedActivity) {
            var activityID = existingActivity.ID;
            var existingActivityOwner = existingActivity.OwnerID;
            var updatedActivityOwner = updatedActivity.OwnerID;

            var currentAuthUserID = AuthorisationRequestor.ID;

            // User owner hasn't been changed, or there is no parent, no need to send an email
            if (existingActivityOwner == updatedActivityOwner || !updatedActivity.ParentID.HasValue) {
                return;
            }

            // Both notices share one try block, so if the removal notice fails, the new-owner
            // notice is skipped. For example, an owner change from 5 to 7 made by user 5 sends
            // only CRM_Owner_New to 7; the same change made by user 9 also sends CRM_Owner_Removed
            // to 5.
            try {
                // Only notify owner removed if user doing the modifying isn't the previously assigned owner
                // No need to say "You have been removed from this activity. You removed yourself."
                if (existingActivityOwner != currentAuthUserID) {
                    var notificationRemoved = CreateNotificationForUser("CRM_Activity", activityID, "CRM_Owner_Removed", existingActivityOwner);
                    HangfireCRM.EnqueueNotificationEmail(SubdomainProvider.Subdomain, notificationRemoved, existingActivityOwner);
                }

                // Only notify when a new owner is assigned, that is not the same as the user modifying it
                // No need to say "You are the new owner of this activity. You assigned yourself as the owner."
                if (updatedActivityOwner != currentAuthUserID) {
                    var notificationNew = CreateNotificationForUser("CRM_Activity", activityID, "CRM_Owner_New", updatedActivityOwner);
                    HangfireCRM.EnqueueNotificationEmail(SubdomainProvider.Subdomain, notificationNew, updatedActivityOwner);
                }
            }
            catch (Exception ex) {
                LogErrorLogger.LogException(ex, "EXCEPTION");
            }
        }

        /// <summary>
        /// Mirrors ProcessNewCRMAttendee, using the removal event type.
        /// </summary>
        public void ProcessDeletedCRMAttendee(Activity activity, Attendee attendee) {
            if (!attendee.UserID.HasValue || !activity.ParentID.HasValue) {
                return;
            }

            var attendeeID = attendee.UserID.Value;
            if (AuthorisationRequestor.ID == attendeeID) {
                return;
            }

            try {
                var notificationID = CreateNotificationForUser("CRM_Activity", attendee.ActivityID, "CRM_Attendee_Removed", attendeeID);
                HangfireCRM.EnqueueNotificationEmail(SubdomainProvider.Subdomain, notificationID, attendeeID);
            }
            catch (Exception ex) {
                LogErrorLogger.LogException(ex, "EXCEPTION");
            }
        }

        /// <summary>
        /// The Notification is written first because its generated ID is needed for the
        /// UserNotification that links it to the recipient. The ID is returned for the email job.
        /// </summary>
        private int CreateNotificationForUser(string entityType, int entityID, string eventType, int userID) {
            var newNotification = new Notification() {
                EntityID = entityID,
                EntityType = entityType,
                EventType = eventType
            };

            var notificationID = NotificationContext.Create(newNotification);

            var newUserNotification = new UserNotification() {
                NotificationID = notificationID,
                UserID = userID
            };

            UserNotificationContext.Create(newUserNotification);

            return notificationID;
        }
    }
}
