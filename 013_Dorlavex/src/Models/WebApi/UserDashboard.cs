/*
 * Extends Dashboard with per-user state: edit, share, home, new and shared flags, unread comments
 * and an optional subscription.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Models.WebApi
{
    public class UserDashboard : Dashboard
    {
        public bool IsEditable { get; set; }
        public bool IsSharable { get; set; }
        public bool IsHome { get; set; }
        public bool IsNew { get; set; }
        public bool IsShared { get; set; }
        public int UnreadCommentCount { get; set; }

        public int? SubscriptionID { get; set; }
    }
}
