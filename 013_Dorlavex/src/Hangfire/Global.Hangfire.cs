/*
 * Runs recurring Hangfire background work for each organisation subdomain: scheduled custom
 * actions, database builds, and the refreshes of custom views and favourites that follow a build.
 * The Schedule methods take the organisation list from the job helper. They then either enqueue
 * one per-subdomain job or pass the list to a build scheduler. Per-subdomain methods open an
 * AppContext with an explicit session for that subdomain, then enqueue or run the work.
 * Database.Build runs one build and sends build hub notifications before and after it; when a
 * build succeeds and adds history, it queues follow-up refreshes. HangfireCancellationMonitor
 * polls the Hangfire job token on a background task and cancels registered token sources, so
 * cancelling the job stops the running build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Hangfire;
using NLog;
using Dorlavex.App.Settings;
using Dorlavex.Constants;
using Dorlavex.FS;
using Dorlavex.Hubs;
using Dorlavex.Identity;
using Dorlavex.Jobs.CustomActions;
using Dorlavex.Master;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Logging;
using Dorlavex.Master.Loggers.CustomActions;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.CustomView;
using Dorlavex.Models.Hangfire;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.QueryUpdating;
using Dorlavex.Models.Notifications;
using Dorlavex.Rebates.Entities;
using Shared.App;
using Shared.App.Session;
using Shared.Email;
using Shared.Logging.Instrumentation;
using Shared.Models;

namespace Dorlavex.Hangfire
{
    /// <summary>
    /// Custom action jobs: the instance Schedule fans out over organisations, and the static
    /// Enqueue does the work for one subdomain.
    /// </summary>
    public class CustomAction : Base
    {
        private const string LOG_COMPONENT = "CUSTOM ACTION";

        public CustomAction(IJobHelper jobHelper)
        {
            JobHelper = jobHelper;
        }

        private IJobHelper JobHelper { get; }

        /// <summary>
        /// Schedule enqueues this static method through BackgroundJob.Enqueue, so the job carries
        /// only the subdomain; a null subdomain is passed unchanged to the lock check and to the
        /// session.
        /// </summary>
        public static void Enqueue(string subdomain = null)
        {
            try
            {
                // Locked organisations are skipped before any context is opened, so nothing is
                // cancelled, logged or enqueued for them.
                if ((Models.Master.Cloudy.IsLockedCloudOrg(subdomain))) return;

                using (AppContext ctx = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new Models.Master.IsCloudy())))
                {
                    CustomActionService customActionService = CustomActionService.Create(ctx);
                    // Runs before the query below, so the status filter sees whatever state this
                    // cleanup changes.
                    customActionService.CancelHungCustomActions();

                    // Get all custom actions for the account then filter
                    var customActions = ctx.Master.CustomActions.GetAll()
                        .Where(ca => ca.NextRun < DateTime.UtcNow
                             && string.Equals(ca.Type, "Scheduled", StringComparison.OrdinalIgnoreCase)
                             && ca.JobStatus != "Queued"
                             && ca.JobStatus != "In Progress")
                        .ToList();

                    // An action qualifies when NextRun is strictly earlier than the current UTC
                    // time (equal does not qualify), its Type is "Scheduled" in any casing, and
                    // its JobStatus is neither "Queued" nor "In Progress"; the status checks are
                    // exact, case-sensitive comparisons.
                    foreach (CustomActionSummary customAction in customActions)
                    {
                        var activityTags = new Dictionary<string, object>
                        {
                            { "user.subdomain", subdomain },
                            { "custom.action.name", customAction.Name },
                            { "custom.action.id", customAction.ID },
                        };

                        // Each action gets its own root activity tagged with subdomain, name and
                        // ID, disposed at the end of its loop iteration, so each action traces on
                        // its own.
                        using var activity = Tracing.ActivitySource.StartRootActivity("CustomAction", ActivityKind.Server, activityTags);
                        // The start is logged with the Schedule trigger before the job is
                        // enqueued.
                        ctx.Master.CustomActions.LogStart(customAction.ID, CustomActionTrigger.Schedule);
                        customActionService.EnqueueScheduled(customAction.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                // The connection string is looked up again from the subdomain because ctx is out
                // of scope in the catch.
                LogException(ex, LOG_COMPONENT, GetMasterConnectionString(subdomain), true);
            }
        }

        /// <summary>
        /// Enqueues one Enqueue job per organisation; the lambda captures the current org, so each
        /// job gets that organisation's subdomain.
        /// </summary>
        public void Schedule()
        {
            try
            {
                foreach (var org in JobHelper.GetHangfireOrganisations(true, true, true))
                {
                    // The started activity becomes Activity.Current while the job is enqueued and
                    // is disposed in finally; StartActivity can return null when nothing listens,
                    // so both uses are null-conditional.
                    Activity.Current = Tracing.ActivitySource.StartActivity(ActivityKind.Server)?.SetTag("user.subdomain", org.Subdomain);
                    try
                    {
                        BackgroundJob.Enqueue(() => Enqueue(org.Subdomain));
                    }
                    finally
                    {
                        Activity.Current?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the loop, so organisations after the failing one are not
                // enqueued on this run; it is logged without a connection string.
                Models.Master.Cloudy.LogException(ex, null, LOG_COMPONENT, "Exception scheduling custom actions.");
            }
        }
    }

    /// <summary>
    /// Refreshes stored custom views when their database changes; QueueAllForDatabase fans out to
    /// one UpdateCustomView job per view.
    /// </summary>
    public class CustomView : Base
    {
        public static void QueueAllForDatabase(string masterSqlConnectionString, int databaseID, string subdomain = null)
        {
            try
            {
                using var masterCtx = GetDorlavexMaster(masterSqlConnectionString);
                // Each view gets its own job; QueueUpdate catches and logs its own enqueue
                // failures, so one failure does not stop the loop.
                foreach (var cv in masterCtx.CustomViews.Where(x => x.DatabaseID == databaseID))
                {
                    QueueUpdate(masterSqlConnectionString, cv.ID, subdomain);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "CUSTOMVIEW", masterSqlConnectionString, true);
            }
        }

        /// <summary>
        /// Only enqueues the job; the connection string is used only to log an enqueue failure.
        /// </summary>
        public static void QueueUpdate(string masterSqlConnectionString, int customViewID, string subdomain = null)
        {
            try
            {
                BackgroundJob.Enqueue(() => UpdateCustomView(customViewID, subdomain));
            }
            catch (Exception ex)
            {
                LogException(ex, "CUSTOMVIEW", masterSqlConnectionString, true);
            }
        }

        [Queue(HangfireQueueName.Echo)]
        public static void UpdateCustomView(int customViewID, string subdomain)
        {
            try
            {
                // The master connection string comes from this session, so both contexts point at
                // the same master database for the subdomain.
                using (AppContext ctx = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new Models.Master.IsCloudy())))
                using (var masterCtx = GetDorlavexMaster(ctx.GetMasterConnectionString()))
                {
                    var updater = new CustomViewUpdater(ctx.Master, masterCtx);
                    updater.UpdateWithLatestHistory(customViewID);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "CUSTOMVIEW", GetMasterConnectionString(subdomain), true);
            }
        }
    }

    /// <summary>
    /// Database build jobs: scheduling, enqueueing due databases for one subdomain, and the build
    /// itself with its follow-up work.
    /// </summary>
    public class Database : Base
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public Database(IAlertCache alertCache, ISubscription hangfireSubscription, Models.Hangfire.Rebates.IRebates hangfireRebates, IJobHelper jobHelper, ICancelBuildsHungInHangfire cancelBuildsHungInHangfire, IBuildSchedulerFactory buildSchedulerFactory, IBuildJobService buildJobService)
        {
            HangfireAlertCache = alertCache;
            HangfireSubscription = hangfireSubscription;
            HangfireRebates = hangfireRebates;
            JobHelper = jobHelper;
            CancelBuildsHungInHangfire = cancelBuildsHungInHangfire;
            BuildSchedulerFactory = buildSchedulerFactory;
            BuildJobService = buildJobService;
        }

        private Models.Hangfire.Rebates.IRebates HangfireRebates { get; }

        private IAlertCache HangfireAlertCache { get; }

        private ISubscription HangfireSubscription { get; }

        private IJobHelper JobHelper { get; }

        private ICancelBuildsHungInHangfire CancelBuildsHungInHangfire { get; }

        private IBuildSchedulerFactory BuildSchedulerFactory { get; }

        private IBuildJobService BuildJobService { get; }

        /// <summary>
        /// Passes the whole organisation list to a scheduler created for Manual requests instead of
        /// enqueueing here.
        /// </summary>
        public void Schedule()
        {
            try
            {
                var hangfireOrgs = JobHelper.GetHangfireOrganisations(true, true, true);

                var scheduler = BuildSchedulerFactory.Create(DatabaseBuildRequestType.Manual);
                scheduler.Schedule(hangfireOrgs);
            }
            catch (Exception ex)
            {
                Models.Master.Cloudy.LogException(ex, null, "BUILD", "Exception scheduling builds.");
            }
        }

        public void Enqueue(string subdomain)
        {
            var masterConnStr = GetMasterConnectionString(subdomain);
            try
            {
                if ((Models.Master.Cloudy.IsLockedCloudOrg(subdomain))) return;

                using (var ctx = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                {
                    var masterContext = ctx.Master;
                    // Runs before GetAllToBuild, so the selection sees whatever this cleanup
                    // changes.
                    CancelBuildsHungInHangfire.Run(masterContext);

                    // The cut-off is captured once, so every database is selected against the same
                    // instant.
                    var cutOff = DateTime.UtcNow;
                    var databases = masterContext.DatabaseRepository.GetAllToBuild(cutOff);

                    foreach (var database in databases)
                    {
                        var buildRequest = new BuildRequest(database.ID, DatabaseBuildRequestType.Manual);
                        // Each due database is queued as a Manual build with default options at
                        // normal priority.
                        BuildJobService.QueueBuildFireAndForget(Subdomain.Create(subdomain), buildRequest, BuildRequestOptions.Default, highPriority: false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "DATABASES", masterConnStr, true);
            }
        }

        /// <summary>
        /// Builds a BuildRequest from the separate arguments and hands it to BuildJobService; it
        /// does not run the build.
        /// </summary>
        [Obsolete("Use IBuildJobService instead. Will be removed in the next release.")]
        public void QueueBuild(string subdomain, int databaseID, DatabaseBuildRequestType buildRequestType, BuildRequestOptions buildRequestOptions, bool highPriority = false)
        {
            var buildRequest = new BuildRequest(databaseID, buildRequestType);
            BuildJobService.QueueBuildFireAndForget(Subdomain.Create(subdomain), buildRequest, buildRequestOptions, highPriority);
        }

        /// <summary>
        /// QueueBuild_Default and QueueBuild_High take the older parameter list and forward to
        /// Build; they differ only in queue, Default versus "alpha".
        /// </summary>
        [Obsolete("Retaining for method signature transition within Hangfire. Will be removed in the next release.")]
        [Queue(HangfireQueueName.Default)]
        public void QueueBuild_Default(string subdomain, int databaseID, DatabaseBuildRequestType buildRequestType, BuildRequestOptions buildRequestOptions, IJobCancellationToken cancellationToken, DatabaseStatus preQueueStatus)
        {
            Build(subdomain, new BuildRequest(databaseID, buildRequestType), buildRequestOptions, cancellationToken, preQueueStatus);
        }

        [Obsolete("Retaining for method signature transition within Hangfire. Will be removed in the next release.")]
        [Queue("alpha")]
        public void QueueBuild_High(string subdomain, int databaseID, DatabaseBuildRequestType buildRequestType, BuildRequestOptions buildRequestOptions, IJobCancellationToken cancellationToken, DatabaseStatus preQueueStatus)
        {
            Build(subdomain, new BuildRequest(databaseID, buildRequestType), buildRequestOptions, cancellationToken, preQueueStatus);
        }

        /// <summary>
        /// Runs one build for the request. It notifies the subdomain's build hub group before and
        /// after, then branches on the result status; on success it queues dependent refreshes.
        /// </summary>
        public void Build(string subdomain, BuildRequest buildRequest, BuildRequestOptions buildRequestOptions, IJobCancellationToken cancellationToken, DatabaseStatus preQueueStatus)
        {
            var groupName = HubUtilities.GetDatabaseBuildGroupName(subdomain);
            var masterConnStr = GetMasterConnectionString(subdomain);
            // Declared outside the try so that finally can dispose the monitor and catch can log
            // the database title.
            HangfireCancellationMonitor hangfireCancellationMonitor = null;
            global::Dorlavex.Master.Models.Database database = null;
            try
            {
                // Returning here happens before the monitor exists, so the null-conditional
                // dispose in finally does nothing.
                if ((Models.Master.Cloudy.IsLockedCloudOrg(subdomain))) return;

                using var rootActivity = Tracing.ActivitySource.StartRootActivity("Database.Build", ActivityKind.Server, tags: new Dictionary<string, object>
                {
                    { "user.subdomain", subdomain },
                });
                using (var ctx = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                using (var masterCtx = GetDorlavexMaster(masterConnStr))
                {
                    var masterContext = ctx.Master;
                    var databaseId = buildRequest.DatabaseID;
                    database = masterContext.DatabaseRepository.GetByID(databaseId);

                    var durationCalc = new LastBuildDurationCalculator(masterContext.LogBuild);
                    // The estimate is now plus the last build's duration. For example, a last
                    // build of 10 minutes gives now + 10 minutes; with no recorded duration it
                    // stays None, and the notifications carry no estimate.
                    Maybe<DateTimeOffset> estimatedEndTime = durationCalc.GetBuildDuration(databaseId).Map(ts => DateTimeOffset.UtcNow.Add(ts));

                    var innerCts = new CancellationTokenSource();

                    // Passing JobCancellationToken.Null makes the constructor throw, so the
                    // generic catch logs it and the build does not run.
                    hangfireCancellationMonitor = new HangfireCancellationMonitor(cancellationToken);
                    // The build receives innerCts; when the Hangfire job is cancelled, the
                    // monitor's polling cancels it within about one 650 ms interval.
                    hangfireCancellationMonitor.RegisterCancellationTokenSource(innerCts);
                    hangfireCancellationMonitor.Start();

                    // Send a signal to indicate the build is starting.
                    HubNotification<DatabaseBuildHub>.Send(DatabaseBuildNotification.DatabaseBuildStarted(databaseId, estimatedEndTime), groupName);

                    Logger.Info("Build starting for Database: {id} - {title}.", databaseId, database.Title);

                    var buildSettings = new BuildSettings
                    {
                        NextGenETL = new NextGenETLSetting(ctx, databaseId).TypedValue,
                    };
                    bool isRebateSource = false;
                    // Checked only when rebates are licensed: the database counts as a rebate
                    // source if any rebate project uses it as its source.
                    if (masterContext.LicenceSettings.IsRebatesEnabled)
                        isRebateSource = ctx.Rebates.Project.GetAllForSourceDatabase(databaseId).Any();

                    DatabaseBuildResult buildResult = masterContext.Databases.Build(buildRequest, buildSettings, buildRequestOptions, innerCts, preQueueStatus, isRebateSource);

                    // Send a signal to indicate the build is done and whether it has succeeded or not.
                    HubNotification<DatabaseBuildHub>.Send(new DatabaseBuildNotification(databaseId, buildResult, estimatedEndTime), groupName);

                    // The follow-up refreshes run only for Success; the other statuses are only
                    // logged or notified below.
                    if (buildResult.Status == BuildStatus.Success)
                    {
                        // When the build added history, dependent items are refreshed in full;
                        // each QueueAllForDatabase catches and logs its own errors.
                        if (buildResult.DatabaseHistoryAdded)
                        {
                            //This updates restrictions where the dependencies have changed.
                            Restriction.QueueAllForDatabase(masterConnStr, databaseId, subdomain);
                            CustomView.QueueAllForDatabase(masterConnStr, databaseId, subdomain);
                            Widget.QueueAllForDatabase(masterConnStr, databaseId, subdomain);
                            Favourite.QueueAllForDatabase(masterConnStr, databaseId, subdomain);
                            HangfireRebates.QueueProjectUpdatesForDatabase(masterConnStr, database, true, subdomain);
                        }
                        else if (masterContext.LicenceSettings.IsRebatesEnabled)
                        {
                            // We don't spend the resources refreshing entire columns if the database hasn't been updated but we should still update the calculation
                            HangfireRebates.QueueRunCalculation(ctx, database.ID);
                        }

                        // The alert cache is rebuilt only behind this feature flag, using the
                        // master context opened alongside ctx.
                        if (masterContext.FeatureFlagRepository.Feature_EnableAnalyticsUpdateAlertCacheAfterBuild)
                        {
                            HangfireAlertCache.DeleteAndQueueAllForDatabase(masterConnStr, masterCtx, databaseId, subdomain);
                        }

                        Logger.Info("Build successful for Database: {id} - {title}.", databaseId, database.Title);
                    }

                    // Subscriptions are handled for every result status, not only Success,
                    // together with the request type.
                    new PostBuildSubscriptionsHandler(databaseId, subdomain, HangfireSubscription).Handle(buildRequest.BuildRequestType, buildResult);

                    if (buildResult.Status == BuildStatus.Verified)
                    {
                        Logger.Info("Build verified for Database: {id} - {title}.", databaseId, database.Title);
                    }

                    if (buildResult.Status == BuildStatus.Failure)
                    {
                        Logger.Info("Build failed for Database: {id} - {title}.", databaseId, database.Title);

                        // When the result has no end time, GetValueOrDefault yields
                        // default(DateTimeOffset), so the event carries DateTime.MinValue.
                        var buildFailureEvent = new Events.BuildFailureEvent(
                            subdomain,
                            databaseId,
                            database.Title,
                            buildRequest.BuildRequestType,
                            buildResult.Timings.EndTime.GetValueOrDefault().UtcDateTime,
                            buildResult.ErrorMessage);

                        ctx.Events.Notify(buildFailureEvent);
                    }

                    if (buildResult.Status == BuildStatus.Cancelled)
                    {
                        Logger.Info("Build cancelled for Database: {id} - {title}.", databaseId, database.Title);

                        // Only a server shutdown becomes an OperationCanceledException, which the
                        // catch below rethrows to Hangfire; a job cancelled without a shutdown
                        // returns normally after logging.
                        if (cancellationToken?.ShutdownToken.IsCancellationRequested == true)
                            cancellationToken.ThrowIfCancellationRequested();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown without logging so it reaches Hangfire; every other
                // exception is logged and swallowed, so the job finishes without error.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An exception occurred building Database: {id} - {title}.", buildRequest.DatabaseID, database?.Title);
                LogException(ex, "DATABASE", masterConnStr, true);
            }
            finally
            {
                // Runs on every path and stops the monitor's polling task.
                hangfireCancellationMonitor?.Dispose();
            }
        }
    }

    /// <summary>
    /// Refreshes saved favourites for a database, one UpdateFavourite job per favourite, in the
    /// same pattern as CustomView.
    /// </summary>
    public class Favourite : Base
    {
        public static void QueueAllForDatabase(string masterSqlConnectionString, int databaseID, string subdomain = null)
        {
            try
            {
                using var masterCtx = GetDorlavexMaster(masterSqlConnectionString);
                // The query is enumerated while masterCtx is still open, inside the using scope.
                var favourites = masterCtx.Favourites.Where(x => x.DatabaseID == databaseID);
                foreach (var favourite in favourites)
                {
                    QueueUpdate(masterSqlConnectionString, favourite.ID, subdomain);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "FAVOURITE", masterSqlConnectionString, true);
            }
        }

        public static void QueueUpdate(string masterSqlConnectionString, int favouriteID, string subdomain = null)
        {
            try
            {
                BackgroundJob.Enqueue(() => UpdateFavourite(favouriteID, subdomain));
            }
            catch (Exception ex)
            {
                LogException(ex, "FAVOURITE", masterSqlConnectionString, true);
            }
        }

        [Queue(HangfireQueueName.Echo)]
        public static void UpdateFavourite(int favouriteID, string subdomain)
        {
            // Resolved before the try so the catch can log with it.
            var masterConnStr = GetMasterConnectionString(subdomain);
            try
            {
                using (var masterCtx = GetDorlavexMaster(masterConnStr))
                {
                    var favourite = masterCtx.Favourites.Find(favouriteID);
                    // A favourite deleted between enqueue and run is skipped without logging.
                    if (favourite == null) return;

                    using (AppContext ctx = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new Models.Master.IsCloudy())))
                    {
                        // The updater gets the metadata for the favourite's database from the
                        // cache, generated when missing.
                        var updater = new FavouriteQueryUpdater(ctx.Master, ctx.Cache.DatabaseMetadataCache.GetOrGenerateValue(favourite.Database.Name), favourite.DatabaseID);
                        updater.Update(favourite);
                    }
                    // The favourite was loaded through masterCtx, so saving here persists any
                    // tracked changes the updater made to it.
                    masterCtx.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "FAVOURITE", masterConnStr, true);
            }
        }
    }

    /// <summary>
    /// Monitors for jobs cancelled in Hangfire and broadcasts cancellation signals to the registered CancellationTokenSources.
    /// </summary>
    public class HangfireCancellationMonitor : IDisposable
    {
        private IJobCancellationToken HangfireJobCancellationToken;
        /// <summary>
        /// Sources that are cancelled together when Hangfire signals cancellation; Build registers
        /// its source before Start, and Dispose clears the list.
        /// </summary>
        private List<CancellationTokenSource> RegisteredCancelSources;
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Set by Stop so the poll loop exits at its next check.
        /// </summary>
        public bool StopSignaled { get; private set; }

        /// <summary>
        /// The polling task created by MonitorAndBroadcast; it stays null until Start.
        /// </summary>
        private Task MonitorTask;

        /// <summary>
        /// Poll interval in milliseconds, which limits how long cancellation takes to propagate.
        /// </summary>
        private const int SLEEP_INTERVAL = 650;

        /// <summary>
        /// Creates a new instance of <see cref="HangfireCancellationMonitor"/> that monitors for cancellation in the specified cancellation token.
        /// </summary>
        /// <param name="hangfireJobCancellationToken">Only use the generated cancellation token that Hangfire provides, it contains the necessary internals to enable cross-server cancellation.</param>
        public HangfireCancellationMonitor(IJobCancellationToken hangfireJobCancellationToken)
        {
            // Compares against Hangfire's shared Null token instance; a token with no real job
            // behind it cannot signal cancellation.
            if (hangfireJobCancellationToken == JobCancellationToken.Null)
                throw new ArgumentNullException(nameof(hangfireJobCancellationToken));

            HangfireJobCancellationToken = hangfireJobCancellationToken;
            RegisteredCancelSources = new List<CancellationTokenSource>();
        }

        /// <summary>
        /// Register additional cancellation token sources to be traversed when signaling cancellation.
        /// </summary>
        public void RegisterCancellationTokenSource(CancellationTokenSource cancelSource)
        {
            RegisteredCancelSources.Add(cancelSource);
        }

        /// <summary>
        /// Begins monitoring for tasks to be marked cancelled in Hangfire.
        /// </summary>
        public void Start()
        {
            // A second Start while running does nothing, so only one polling task exists.
            if (IsRunning) return;

            IsRunning = true;
            // Returns at once, because the polling runs on a thread-pool task.
            MonitorAndBroadcast();
        }

        /// <summary>
        /// Waits for monitoring to stop if running and performs cleanup.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning) return;

            // Stop sets the flag and then blocks until the loop notices it, which can take up to
            // one sleep interval.
            StopSignaled = true;
            MonitorTask.Wait();
            MonitorTask.Dispose();

            IsRunning = false;
            StopSignaled = false;
        }

        private void MonitorAndBroadcast()
        {
            MonitorTask = Task.Run(async () =>
            {
                // The loop ends on the stop flag or right after broadcasting cancellation. It
                // never clears IsRunning itself, so a later Stop still waits on the finished task.
                while (IsRunning && !StopSignaled)
                {
                    try
                    {
                        // Throws when Hangfire reports the job aborted or the server shutting
                        // down; the catch turns that into a broadcast.
                        HangfireJobCancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        // Hangfire cancellation signaled. Broadcast to additional tokens.
                        foreach (var cancelSource in RegisteredCancelSources)
                        {
                            // Sources that are already cancelled are skipped, so each one is
                            // cancelled at most once here.
                            if (!cancelSource.IsCancellationRequested)
                                cancelSource.Cancel();
                        }

                        break;
                    }

                    await Task.Delay(SLEEP_INTERVAL);
                }
            });
        }

        public void Dispose()
        {
            try
            {
                // Errors from Stop are swallowed, so the list is always cleared afterwards.
                Stop();
            }
            catch
            {
                // No action.
            }

            RegisteredCancelSources.Clear();

            if (MonitorTask != null)
                MonitorTask.Dispose();
        }
    }
}
