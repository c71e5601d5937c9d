/*
 * Upper-case action words for audit log entries. EmailDetails contains a space, so it must be
 * compared as exact text.
 */
namespace Dorlavex.Constants
{
    public static class AuditLogActions
    {
        public const string Added = "ADDED";
        public const string Created = "CREATED";
        public const string Deleted = "DELETED";
        public const string Removed = "REMOVED";
        public const string Updated = "UPDATED";
        public const string Expired = "EXPIRED";
        public const string EmailDetails = "EMAILED DETAILS";
    }
}
