namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// This struct contains the strings of all possible licence types.
    /// </summary>
    public static class DorlavexLicenceTypes
    {
        /// <summary>
        /// Licence type names.
        /// </summary>
        public const string FULL = "Full";
        public const string NONE = "None";
        public const string PARTNER = "Partner";
        public const string VIEWER = "Viewer";
        public const string EXTERNAL = "External";
    }
}
