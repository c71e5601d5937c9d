namespace Dorlavex.Constants.Sync
{
    /// <summary>
    /// File Upload Session Event Status Codes
    /// </summary>
    public static class UploadSessionEventStatus
    {
        /// <summary>
        /// FAILED uses the same "Failed" value as the sync log statuses.
        /// </summary>
        public const string SUCCESS = "Success";
        public const string FAILED = "Failed";
    }
}
