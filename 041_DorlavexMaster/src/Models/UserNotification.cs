/*
 * Tracks a notification for a user: whether it was sent, and a nullable read time.
 */
namespace Dorlavex.Master.Models
{
    using System;

    public class UserNotification
    {
        public int UserID { get; set; }
        public int NotificationID { get; set; }
        public bool HasSent { get; set; }
        public DateTime? ReadMoment { get; set; }
    }
}
