/*
 * Extends Favourite with per-user fields: alert status and value, database name and type, error
 * text, edit and share flags, unread comments and subscription.
 */
namespace Dorlavex.Models.WebApi
{
    public class UserFavourite : Favourite
    {
        public string AlertStatus { get; set; }
        public string AlertValue { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseType { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsEditable { get; set; }
        public bool IsFinancialModeQuery { get; set; }
        public bool IsNew { get; set; }
        public bool IsSharable { get; set; }
        public bool IsShared { get; set; }
        public int? SubscriptionID { get; set; }
        public int UnreadCommentCount { get; set; }
    }
}
