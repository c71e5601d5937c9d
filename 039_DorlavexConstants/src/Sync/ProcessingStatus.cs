/*
 * Processing status strings; EndStates holds Complete, Failed and Cancelled, and leaves out Queued
 * and Processing.
 */
namespace Dorlavex.Constants.Sync
{
    public static class ProcessingStatus
    {
        public const string QUEUED = "Queued";
        public const string PROCESSING = "Processing";
        public const string COMPLETE = "Complete";
        public const string FAILED = "Failed";
        public const string CANCELLED = "Cancelled";

        public static readonly string[] EndStates = { COMPLETE, FAILED, CANCELLED };
    }
}
