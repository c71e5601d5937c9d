/*
 * Reacts to CRM activity changes: new activities, attendees added or removed, and updates that
 * supply both the existing and the updated activity.
 */
namespace Dorlavex.Models.Notifications
{
    public interface INotificationUtilities
    {
        void ProcessNewCRMActivity(Dorlavex.CRM.Models.Activity activity);

        void ProcessNewCRMAttendee(Dorlavex.CRM.Models.Activity activity,
            Dorlavex.CRM.Models.Attendee attendee);

        void ProcessUpdatedCRMActivity(Dorlavex.CRM.Models.Activity existingActivity,
            Dorlavex.CRM.Models.Activity updatedActivity);

        void ProcessDeletedCRMAttendee(Dorlavex.CRM.Models.Activity activity,
            Dorlavex.CRM.Models.Attendee attendee);
    }
}
