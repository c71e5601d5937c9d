/*
 * Enqueue and process steps are both keyed by subdomain, notification ID and user ID, and Schedule
 * takes no arguments.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;

namespace Dorlavex.Hangfire
{
    public interface ICRMEmail
    {
        void EnqueueNotificationEmail(string subdomain, int notificationID, int userID);

        void ProcessNotificationEmail(string subdomain, int notificationID, int userID);

        void Schedule();

        /// <summary>
        /// Unlike the two ID-based methods, this takes contexts, user, notification and
        /// organisation objects that are already loaded.
        /// </summary>
        void SendNotificationEmail(AppContext appContext,
            IUserNotificationContext userNotificationContext,
            User user, Notification notification,
            IOrganisation organisation);
    }
}
