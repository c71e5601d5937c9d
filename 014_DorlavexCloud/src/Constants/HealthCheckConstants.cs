namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// Authentication credentials used for Health Check authentication
    /// </summary>
    public class HealthCheckConstants
    {
        /// <summary>
        /// Password that is checked together with AUTHENTICATION_USERNAME when the health check
        /// authenticates.
        /// </summary>
        public const string AUTHENTICATION_PASSWORD = "<health-check-password>";

        /// <summary>
        /// Sign-in name for the health check. It is distinct from LOGGING_USERNAME, which is what
        /// audit entries record.
        /// </summary>
        public const string AUTHENTICATION_USERNAME = "Health-Check";

        /// <summary>
        /// The plain name for the contact
        /// </summary>
        public const string EXTERNAL_CONTACT_NAME = "External";

        /// <summary>
        /// Reserved prefix for the external contact
        /// </summary>
        public const string EXTERNAL_CONTACT_USERNAME = "_external";

        /// <summary>
        /// Component for logging
        /// </summary>
        public const string LOGGING_COMPONENT = "HEALTHCHECK";

        /// <summary>
        /// Username used for audit logging
        /// </summary>
        public const string LOGGING_USERNAME = "health.check";
    }
}
