/*
 * Upload session status strings; EndStates leaves out only Open, and "Canceled" here is spelled
 * with one l, unlike in ProcessingStatus.
 */
namespace Dorlavex.Constants.Sync
{
    public static class UploadSessionStatus
    {
        public const string COMPLETE = "Complete";
        public const string FAILED = "Failed";
        public const string OPEN = "Open";
        public const string CANCELED = "Canceled";

        public static readonly string[] EndStates = { COMPLETE, FAILED, CANCELED };
    }
}
