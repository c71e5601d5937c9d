using Autofac;
using Hangfire;
using Hangfire.States;
using Dorlavex.Hangfire;
using Dorlavex.Hubs;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.Hangfire.Context;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Notifications;
using Shared.App.Session;
using Shared.Models;
using Shared.Transactions;
using System;
using System.Linq.Expressions;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    /// <inheritdoc cref="IBuildJobService"/>
    public class BuildJobService : IBuildJobService
    {
        public BuildJobService(Lazy<IBackgroundJobClient> lazyBackgroundJobClient, Lazy<IExplicitSessionScopeFactory> lazyExplicitSessionScopeFactory)
        {
            LazyBackgroundJobClient = lazyBackgroundJobClient;
            LazyExplicitSessionScopeFactory = lazyExplicitSessionScopeFactory;
        }

        /// <summary>
        /// We use a lazy resolve to break a circular dependency.
        /// <see cref="IBackgroundJobClient"/> requires the <see cref="IActivator"/> which requires this class,
        /// which requires <see cref="IBackgroundJobClient"/>.
        /// Usage of lazy here delays the resolution of <see cref="IBackgroundJobClient"/> until it is required, allowing both classes to be resolved.
        /// </summary>
        private Lazy<IBackgroundJobClient> LazyBackgroundJobClient { get; }

        /// <summary>
        /// We use a lazy resolve to break a circular dependency.
        /// Resolving <see cref="IBuildJobService"/> requires resolving <see cref="IExplicitSessionScopeFactory"/>.
        /// Resolving <see cref="ILifetimeScope"/> which is wrapped by <see cref="IExplicitSessionScopeFactory"/> also resolves context providers.
        /// <see cref="AppContextProviderDecorator"/> requires <see cref="IBuildJobService"/>, resolving <see cref="IExplicitSessionScopeFactory"/>, which requires <see cref="IBuildJobService"/>, and the circular dependency is formed.
        /// Usage of lazy here delays the resolution of <see cref="IExplicitSessionScopeFactory"/> until it is required, breaking the circular dependency.
        /// </summary>
        private Lazy<IExplicitSessionScopeFactory> LazyExplicitSessionScopeFactory { get; }

        /// <inheritdoc/>
        public bool CancelBuild(string buildJobID)
        {
            return LazyBackgroundJobClient.Value.Delete(buildJobID);
        }

        /// <inheritdoc/>
        [Obsolete($"Use {nameof(Scheduling.IBuildSchedulerFactory)} to resolve the correct scheduler instead.")]
        public void ScheduleBuildSynchronously(Subdomain subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, DateTimeOffset enqueueAt)
        {
            var subdomainString = subdomain?.ToString();
            QueueBuildAndUpdateStatusWithNewScope(subdomainString, buildRequest, buildRequestOptions, enqueueAt: enqueueAt);
        }

        /// <inheritdoc/>
        [Obsolete($"Use {nameof(Scheduling.IBuildSchedulerFactory)} to resolve the correct scheduler instead.")]
        public void ScheduleBuildFireAndForget(Subdomain subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, DateTimeOffset enqueueAt)
        {
            // set "subdomain" as a var so Hangfire saves it as an argument of string type
            var subdomainString = subdomain?.ToString();
            LazyBackgroundJobClient.Value.Schedule(() => QueueBuildAndUpdateStatusWithNewScope(subdomainString, buildRequest, buildRequestOptions, false, default), enqueueAt);
        }

        /// <inheritdoc/>
        [Obsolete($"Use {nameof(Scheduling.IBuildSchedulerFactory)} to resolve the correct scheduler instead.")]
        public void QueueBuildSynchronously(Subdomain subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, bool highPriority)
        {
            var subdomainString = subdomain?.ToString();
            QueueBuildAndUpdateStatusWithNewScope(subdomainString, buildRequest, buildRequestOptions, highPriority);
        }

        /// <inheritdoc/>
        [Obsolete($"Use {nameof(Scheduling.IBuildSchedulerFactory)} to resolve the correct scheduler instead.")]
        public void QueueBuildFireAndForget(Subdomain subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, bool highPriority)
        {
            // set "subdomain" as a var so Hangfire saves it as an argument of string type
            var subdomainString = subdomain?.ToString();
            LazyBackgroundJobClient.Value.Enqueue(() => QueueBuildAndUpdateStatusWithNewScope(subdomainString, buildRequest, buildRequestOptions, highPriority, default));
        }

        /// <summary>
        /// Entry point for the queue and schedule methods, and the method Hangfire itself runs for
        /// fire-and-forget calls, so it takes a string subdomain and builds its own lifetime scope
        /// and app context rather than relying on a request scope.
        /// </summary>
        public void QueueBuildAndUpdateStatusWithNewScope(string subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, bool highPriority = false, DateTimeOffset? enqueueAt = null)
        {
            var lifetimeScope = LazyExplicitSessionScopeFactory.Value.CreateNewScope(subdomain, "dorlavex");
            using (lifetimeScope)
            {
                var session = lifetimeScope.Resolve<ICurrentSession>();
                using (var appContext = new AppContext(session))
                {
                    QueueBuildAndUpdateStatus(appContext, subdomain, buildRequest, buildRequestOptions, highPriority, enqueueAt);
                }
            }
        }

        /// <summary>
        /// Runs under an exclusive lock on the database row, so concurrent requests for the same
        /// database see each other's status change; only one of them creates a job.
        /// </summary>
        private void QueueBuildAndUpdateStatus(AppContext appContext, string subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, bool highPriority = false, DateTimeOffset? enqueueAt = null)
        {
            // Hangfire gives a job one initial state, either scheduled or enqueued on a queue, so
            // priority and a future time cannot both be honoured.
            if (enqueueAt.HasValue && highPriority)
            {
                throw new InvalidOperationException("A build cannot be both high priority and scheduled for a future time.");
            }

            var databaseRepository = appContext.Master.Databases;
            using (var transaction = appContext.Master.MasterDbContextTransactionManager.StartMasterDbContextTransaction())
            {
                var database = databaseRepository.GetByIDWithExclusiveLock(buildRequest.DatabaseID);
                string buildJobID = "";
                // An undesigned database is never queued; the method returns without committing,
                // so nothing is written.
                if (!database.IsDesigned)
                {
                    // if the database status has changed, cancel the queue attempt
                    return;
                }

                // Prevent build from enqueueing if database is already queued
                // Checking the status here allows us to catch attempts to re-queue a build while it has another one queued, or is already building
                if (database.Status == DatabaseStatus.QueuedToBuild)
                {
                    return;
                }

                // A Building status with a failure record counts as stale and may be re-queued;
                // without a failure record the request is dropped.
                if (database.Status == DatabaseStatus.Building && !databaseRepository.HasBuildingFailed(database.BuildName))
                {
                    // Build is in progress, with no failure record. Ignore request.
                    return;
                }

                IState enqueueState;
                if (enqueueAt.HasValue)
                {
                    // Schedule for future time
                    enqueueState = new ScheduledState(enqueueAt.Value.UtcDateTime);
                }
                else
                {
                    // Queue now
                    enqueueState = highPriority ? new EnqueuedState("alpha") : new EnqueuedState("default");
                }

                // The current status is captured here, before it is changed to QueuedToBuild
                // below, and passed to the build job.
                buildJobID = LazyBackgroundJobClient.Value.Create<Dorlavex.Hangfire.Database>((db) => db.Build(subdomain, buildRequest, buildRequestOptions, JobCancellationToken.Null, database.Status), enqueueState);
                // Storing the job ID lets CancelBuild and the hung-build check find this job
                // later.
                database.BuildJobID = buildJobID;
                database.Status = DatabaseStatus.QueuedToBuild;

                var groupName = HubUtilities.GetDatabaseBuildGroupName(subdomain);
                // Users in the subdomain's build group are told before commit, so a later failure
                // can leave them notified of a queue that was rolled back.
                HubNotification<DatabaseBuildHub>.Send(DatabaseBuildNotification.DatabaseBuildQueued(buildRequest.DatabaseID), groupName);

                var schedule = BuildSchedule.FromJson(database.BuildScheduleJSON);

                // A pending next run is cleared for on-sync schedules, since this queued build
                // takes its place.
                if (database.NextRun != null && BuildSchedule.Frequencies.IsOnSync(schedule.Frequency))
                {
                    database.NextRun = null;
                }
                databaseRepository.Update(database);
                // Status, job ID and NextRun only persist here; any earlier return rolls all of
                // them back.
                transaction.Commit();
            }
        }
    }
}
