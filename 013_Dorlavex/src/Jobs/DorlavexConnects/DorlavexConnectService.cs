/*
 * Coordinates connector runs between the run table and the background job service. Both enqueue
 * paths pick the connector's one active run and mark it queued. They then hand it to the job
 * service, save either the returned job ID or a failure on the run, and purge run history older
 * than a month. CancelHungJobs compares each unfinished run's stored status with its job's live
 * status, and GetJobStatus translates the stored status. The job ID saved on the run is how
 * GetJobStatus and CancelHungJobs find the job again.
 */
namespace Dorlavex.Jobs.DorlavexConnects
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;

    using Hangfire;

    using Master.Connections;
    using NLog;

    using Dorlavex.Hangfire;
    using Dorlavex.Master;
    using Dorlavex.Master.Abstractions.Connection;
    using Dorlavex.Master.Connectors;
    using Dorlavex.Master.Contexts;
    using Dorlavex.Master.Models;

    using Shared.DateTimeProvider;
    using Shared.Exceptions;
    using Shared.Logging;
    using Shared.Sql;
    using Shared.Sql.Connection;

    public class DorlavexConnectService : Base, IDorlavexConnectService
    {
        public DorlavexConnectService(
            IDorlavexConnectRunContext dorlavexConnectRunContext,
            IDorlavexConnectJobService dorlavexConnectJobService,
            IMasterSqlConnectionCache masterSqlConnectionCache)
        {
            this.DorlavexConnectRunContext = dorlavexConnectRunContext;
            this.DorlavexConnectJobService = dorlavexConnectJobService;
            this.MasterSqlConnectionCache = masterSqlConnectionCache;
        }

        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }

        private IDorlavexConnectJobService DorlavexConnectJobService { get; }

        private IDorlavexConnectRunContext DorlavexConnectRunContext { get; }

        public void EnqueueScheduled(int dorlavexConnectId, int version, Identity.Subdomain subdomain)
        {
            // Single throws if the connector has no Queued, InProgress or Canceling run, or has
            // more than one, so exactly one active run must exist before enqueueing.
            var run = this.DorlavexConnectRunContext.GetAllForDorlavexConnect(dorlavexConnectId)
                .Single(r => r.JobStatus == DorlavexConnectRunStatus.Queued || r.JobStatus == DorlavexConnectRunStatus.InProgress || r.JobStatus == DorlavexConnectRunStatus.Canceling);

            this.DorlavexConnectRunContext.SetToQueued(run.ID);

            try
            {
                run.JobID = this.DorlavexConnectJobService.EnqueueScheduled(run.ID, subdomain);
                Logger.Info(
                    "[Connector {connector.id}, VERSION {connector.version}, JOB {job.id} QUEUED",
                    dorlavexConnectId,
                    version,
                    run.JobID);
            }
            catch (Exception ex)
            {
                // On failure the run is closed as Failed, with the full exception text and a UTC
                // finish time, so it no longer counts as active for the next Single lookup.
                run.JobStatus = DorlavexConnectRunStatus.Failed;
                run.JobMessage = ex.ToString();
                run.JobFinished = StandardDateTimeProvider.INSTANCE.GetDateTimeUtcNow();
            }

            // The run is saved whether or not enqueueing succeeded; on success this stores the job
            // ID that later status checks use.
            this.DorlavexConnectRunContext.Update(run);

            // Purging comes after the save, and a SQL execution failure in it is only logged, so
            // it cannot undo a completed enqueue.
            this.PurgeJobHistories(dorlavexConnectId);
        }

        public void EnqueueManual(int dorlavexConnectId, int version, Identity.Subdomain subdomain, bool runWithDebug)
        {
            var run = this.DorlavexConnectRunContext.GetAllForDorlavexConnect(dorlavexConnectId)
                .Single(r => r.JobStatus == DorlavexConnectRunStatus.Queued || r.JobStatus == DorlavexConnectRunStatus.InProgress || r.JobStatus == DorlavexConnectRunStatus.Canceling);

            this.DorlavexConnectRunContext.SetToQueued(run.ID);

            try
            {
                run.JobID = this.DorlavexConnectJobService.EnqueueManual(run.ID, subdomain, runWithDebug);
                Logger.Info(
                    "[Connector {connector.id}, VERSION {connector.version}, JOB {job.id} QUEUED",
                    dorlavexConnectId,
                    version,
                    run.JobID);
            }
            catch (Exception ex)
            {
                // Here the run is re-read by ID before the failure fields are set, so the saved
                // row is a fresh copy rather than the one fetched before SetToQueued.
                run = this.DorlavexConnectRunContext.GetByIDOrThrow(run.ID);
                run.JobStatus = DorlavexConnectRunStatus.Failed;
                run.JobMessage = ex.ToString();
                run.JobFinished = StandardDateTimeProvider.INSTANCE.GetDateTimeUtcNow();
            }

            this.DorlavexConnectRunContext.Update(run);

            this.PurgeJobHistories(dorlavexConnectId);
        }

        public void Cancel(string jobId)
        {
            // Only the background job is cancelled here; the run row is left unchanged.
            this.DorlavexConnectJobService.Cancel(jobId);
        }

        public void CancelHungJobs()
        {
            var runs = this.DorlavexConnectRunContext.GetAllUnfinished();

            foreach (var run in runs)
            {
                // Only runs that should have a live worker are checked; a run still Queued in the
                // table is skipped even if its job is gone.
                var shouldBeRunning = run.JobStatus == DorlavexConnectRunStatus.InProgress
                                      || run.JobStatus == DorlavexConnectRunStatus.Canceling;

                // Example: a run InProgress in the table whose job reports Failed, Complete,
                // Canceled or NotFound is hung; one whose job reports Queued or InProgress is not.
                var jobStatus = this.DorlavexConnectJobService.GetJobStatus(run.JobID);
                var isRunning = jobStatus == JobStatus.Queued || jobStatus == JobStatus.InProgress;

                var hung = shouldBeRunning && !isRunning;
                if (hung)
                {
                    Logger.Info("[Connector {connector.run.id}, JOB {job.id} HUNG]", run.ID, run.JobID);
                    this.DorlavexConnectRunContext.SetToFailed(run.ID, "Background process has aborted.");
                }
            }
        }

        public JobStatus GetJobStatus(string jobId)
        {
            DorlavexConnectRun run;
            try
            {
                // A job ID with no matching run row is reported as NotFound instead of throwing.
                run = this.DorlavexConnectRunContext.GetByJobIDOrThrow(jobId);
            }
            catch (NotFoundException)
            {
                return JobStatus.NotFound;
            }

            switch (run.JobStatus)
            {
                case DorlavexConnectRunStatus.Queued:
                    return JobStatus.Queued;
                case DorlavexConnectRunStatus.InProgress:
                    return JobStatus.InProgress;
                case DorlavexConnectRunStatus.Canceled:
                    return JobStatus.Canceled;
                case DorlavexConnectRunStatus.Failed:
                    return JobStatus.Failed;
                case DorlavexConnectRunStatus.Complete:
                    return JobStatus.Complete;
                // Canceling maps to InProgress, so callers see the run as active until it reaches
                // Canceled.
                case DorlavexConnectRunStatus.Canceling:
                    return JobStatus.InProgress;
                default:
                    // Any other stored status throws, so a new DorlavexConnectRunStatus value
                    // needs its own case in this switch.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Deletes this connector's runs, across all its versions, that finished more than one
        /// calendar month before now in UTC. For example, a run finished 32 days ago is deleted.
        /// Rows with a null JobFinished never match and are kept. So are runs with no matching
        /// version row, because the WHERE needs version.DorlavexConnectID.
        /// </summary>
        private void PurgeJobHistories(int dorlavexConnectId)
        {
            try
            {
                var sqlConnection = this.MasterSqlConnectionCache.WrappedSqlConnection;

                var sql =
                    @"
                   DELETE run FROM [dbo].[DorlavexConnectRuns] run
                   LEFT JOIN [dbo].[DorlavexConnectVersions] version on run.DorlavexConnectVersionID = version.ID
                   WHERE version.DorlavexConnectID = @dorlavexConnectId AND run.[JobFinished] < dateadd(MM, -1, GETUTCDATE());";

                // The connector ID is passed as a SQL parameter, and the delete may run for up to
                // 30 seconds before it times out.
                sqlConnection.ExecuteSqlCommand(sql, commandTimeout: TimeSpan.FromSeconds(30), parameters: new SqlParameter($@"dorlavexConnectId", dorlavexConnectId));
            }
            catch (SqlExecutionException e)
            {
                Logger.Warn(e);
            }
        }
    }
}
