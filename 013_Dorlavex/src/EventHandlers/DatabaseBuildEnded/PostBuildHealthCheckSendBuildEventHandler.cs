/*
 * Sends a finished build to the health-check queue when its status is Success, Warning or Failure.
 * Builds with other statuses, such as Cancelled, are dropped.
 */
using Dorlavex.Master.Events;
using Dorlavex.Master.Models;
using Shared.EventBus;

namespace Dorlavex.EventHandlers.DatabaseBuildEnded
{
    public class PostBuildHealthCheckSendBuildEventHandler :
        IEventHandler
    {
        public static bool ShouldHandle(DatabaseBuildResult buildResult)
        {
            if (
                buildResult.Status == BuildStatus.Success ||
                buildResult.Status == BuildStatus.Warning ||
                buildResult.Status == BuildStatus.Failure
                ) return true;
            return false;
        }

        public void Handle(IEvent theEvent)
        {
            Handle(theEvent as DatabaseBuildEndedEvent);
        }

        public void Handle(DatabaseBuildEndedEvent buildEndedEvent)
        {
            // ShouldHandle is public and static, so callers can apply the same status filter
            // without an instance.
            if (!ShouldHandle(buildEndedEvent.DatabaseBuildResult)) return;

            var subdomain = buildEndedEvent.Subdomain;
            var databaseName = buildEndedEvent.DatabaseBuildResult.DatabaseName;
            // Only Failure counts as failed; a Warning build is reported as not failed.
            var isFailed = buildEndedEvent.DatabaseBuildResult.Status == BuildStatus.Failure;
            // An empty timing becomes default(DateTimeOffset), whose UtcDateTime is
            // DateTime.MinValue, instead of throwing.
            var buildStartTimeUtc = buildEndedEvent.DatabaseBuildResult.Timings.StartTime.GetValueOrDefault().UtcDateTime;
            var buildEndTimeUtc = buildEndedEvent.DatabaseBuildResult.Timings.EndTime.GetValueOrDefault().UtcDateTime;

            Hangfire.HealthCheck.EnqueueDatabaseBuild(
                subdomain,
                databaseName,
                isFailed,
                buildStartTimeUtc,
                buildEndTimeUtc,
                (int)buildEndedEvent.DatabaseBuildResult.SizeInMB,
                buildEndedEvent.DatabaseBuildResult.ErrorMessage,
                buildEndedEvent.DatabaseBuildResult.HasDataWarnings,
                buildEndedEvent.DatabaseBuildResult.FirstStreamMaxDate
            );
        }
    }
}
