/*
 * Log category names. Each Pascal case constant holds its own name in lowercase, for example Audit
 * holds audit.
 */
namespace Dorlavex.Master.Constants
{
    public static class LogTypes
    {
        public const string Audit = "audit";
        public const string Build = "build";
        public const string Error = "error";
        public const string Query = "query";
        public const string Security = "security";
        public const string Sync = "sync";
        public const string Subscription = "subscription";
    }
}
