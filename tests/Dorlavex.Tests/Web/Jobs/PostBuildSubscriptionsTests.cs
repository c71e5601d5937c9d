/*
 * Checks the static ShouldHandle directly against request types and build outcomes, without
 * running any job.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models;
using Dorlavex.Models.Hangfire;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// After a build the databases job queues the database's subscriptions only for scheduled
    /// builds that succeeded.
    /// </summary>
    public class PostBuildSubscriptionsTests
    {
        /// <summary>
        /// A scheduled build, whether by time, sync or rebates, gives true with Success or
        /// SuccessWithWarnings. Failure and Cancelled give false even when scheduled, and an
        /// on-demand build gives false even on Success.
        /// </summary>
        [Theory]
        [InlineData(DatabaseBuildRequestType.SCHEDULED_BY_TIME, BuildStatus.Success, true)]
        [InlineData(DatabaseBuildRequestType.SCHEDULED_BY_SYNC, BuildStatus.SuccessWithWarnings, true)]
        [InlineData(DatabaseBuildRequestType.SCHEDULED_BY_REBATES, BuildStatus.Success, true)]
        [InlineData(DatabaseBuildRequestType.SCHEDULED_BY_TIME, BuildStatus.Failure, false)]
        [InlineData(DatabaseBuildRequestType.SCHEDULED_BY_TIME, BuildStatus.Cancelled, false)]
        [InlineData(DatabaseBuildRequestType.ON_DEMAND, BuildStatus.Success, false)]
        public void Only_successful_scheduled_builds_send_subscriptions(DatabaseBuildRequestType requestType, BuildStatus status, bool expected)
        {
            Assert.Equal(expected, PostBuildSubscriptionsHandler.ShouldHandle(requestType, status));
        }
    }
}
