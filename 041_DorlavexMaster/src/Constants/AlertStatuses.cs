namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the strings of the alert statuses.
    /// </summary>
    public static class AlertStatuses
    {
        /// <summary>
        /// Alert status names.
        /// </summary>
        public const string GREEN_ALERT = "Green";

        public const string NONE_ALERT = "None";

        /// <summary>
        /// This constant denotes how many possible alert statuses exist.
        /// Does not include the "Not Available" alert.
        /// </summary>
        public const int NUMBER_OF_ALERT_STATUSES = 4;

        /// <summary>
        /// Red, Yellow, Green and None make up the count of four statuses.
        /// </summary>
        public const string RED_ALERT = "Red";

        public const string YELLOW_ALERT = "Yellow";
    }
}
