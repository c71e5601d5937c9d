namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the strings of the alert colours in hex codes.
    /// </summary>
    public static class AlertColours
    {
        /// <summary>
        /// Colours for alerts, written as hex codes.
        /// </summary>
        public const string BLUE = "#0070aa";

        public const string GREEN = "#00a786";

        public const string RED = "#ee3402";

        public const string YELLOW = "#fcb940";
    }
}
