/*
 * Classifies build request types: the three scheduled kinds count as scheduled, and only the
 * sync-scheduled kind counts as post-sync, so each post-sync type is also scheduled.
 */
namespace Dorlavex.Master.Constants
{
    public static class DatabaseBuildRequestTypeExtensions
    {
        public static bool IsScheduled(this DatabaseBuildRequestType type)
        {
            return type == DatabaseBuildRequestType.SCHEDULED_BY_TIME
                || type == DatabaseBuildRequestType.SCHEDULED_BY_REBATES
                || type == DatabaseBuildRequestType.SCHEDULED_BY_SYNC;
        }

        public static bool IsPostSync(this DatabaseBuildRequestType type)
        {
            return type == DatabaseBuildRequestType.SCHEDULED_BY_SYNC;
        }
    }
}
