/*
 * Upper-case type labels for audit log entries, several containing spaces, so comparisons must use
 * the exact text.
 */
namespace Dorlavex.Constants
{
    public static class AuditLogTypes
    {
        public const string CustomAction = "CUSTOM ACTION";
        public const string Dashboard = "DASHBOARD";
        public const string Database = "DATABASE";
        public const string Favourite = "FAVOURITE";
        public const string DorlavexConnect = "DORLAVEX CONNECT";
        public const string User = "USER";
        public const string UserDatabase = "USER DATABASE";
    }
}
