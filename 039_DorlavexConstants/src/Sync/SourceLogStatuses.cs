/*
 * Holds the same four status strings as ItemLogStatuses, so a status value compares equal across
 * both classes.
 */
namespace Dorlavex.Constants.Sync
{
    public static class SourceLogStatuses
    {
        public const string FINISHED = "Finished";
        public const string SYNCING = "Syncing";
        public const string FAILED = "Failed";
        public const string CANCELED = "Canceled";
    }
}
