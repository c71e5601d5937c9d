/*
 * Queues subscriptions for a database after a scheduled build. Handle checks the request type and
 * build outcome through ShouldHandle and, only when that passes, asks the subscription to queue
 * everything for the stored database ID and subdomain.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Hangfire;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.Hangfire
{
    using ISubscription = global::Dorlavex.Hangfire.ISubscription;

    public class PostBuildSubscriptionsHandler
    {
        public PostBuildSubscriptionsHandler(int databaseID, string subdomain, ISubscription subscription)
        {
            Subdomain = subdomain;
            DatabaseID = databaseID;
            Subscription = subscription;
        }

        private int DatabaseID { get; set; }

        private string Subdomain { get; set; }

        private ISubscription Subscription { get; }

        /// <summary>
        /// Both conditions are required: a success status (plain or with warnings) and a scheduled
        /// request type. A failed build or a non-scheduled request gives false.
        /// </summary>
        public static bool ShouldHandle(
            DatabaseBuildRequestType buildRequestType,
            BuildStatus databaseBuildStatus
        ) => ((databaseBuildStatus == BuildStatus.Success || databaseBuildStatus == BuildStatus.SuccessWithWarnings)
                  && buildRequestType.IsScheduled());

        public void Handle(DatabaseBuildRequestType buildRequestType, DatabaseBuildResult buildResult)
        {
            if (!ShouldHandle(buildRequestType, buildResult.Status))
                return;

            Subscription.QueueAllForDatabase(DatabaseID, Subdomain);
        }
    }
}
