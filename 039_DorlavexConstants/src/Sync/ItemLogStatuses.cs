/*
 * Holds four item status strings (Finished, Syncing, Failed, Canceled), the same values
 * SourceLogStatuses declares.
 */
namespace Dorlavex.Constants.Sync
{
    public static class ItemLogStatuses
    {
        public const string FINISHED = "Finished";
        public const string SYNCING = "Syncing";
        public const string FAILED = "Failed";
        public const string CANCELED = "Canceled";
    }
}
