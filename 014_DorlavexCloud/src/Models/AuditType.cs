namespace Dorlavex.Cloud.Models
{
    /// <summary>
    /// The components audit records are written under.
    /// </summary>
    public static class AuditType
    {
        public const string USER = "USER";

        public const string PASSWORD = "PASSWORD";
    }
}
