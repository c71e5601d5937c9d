/*
 * Runs connector runs as Hangfire background jobs. The enqueue methods put a call to the static
 * Run on the Hangfire queue and return its job ID. When that job executes, Run opens a session for
 * the subdomain and runs the execution engine on the run. While the engine reports a next version
 * in a sequence, RunNext creates a new run row and runs it within the same job. Cancel and
 * GetJobStatus act directly on Hangfire job state, translating its state names into JobStatus.
 */
using System;

using Hangfire;

using Dorlavex.Identity;
using Dorlavex.Json;

namespace Dorlavex.Jobs.DorlavexConnects.Hangfire
{
    using Dorlavex.Hangfire;
    using Dorlavex.Master;
    using Dorlavex.Master.Connections;
    using Dorlavex.Master.Connectors;
    using Dorlavex.Master.Helpers.CodeExecution;
    using Dorlavex.Master.Models;
    using Dorlavex.Models.Master;
    using DorlavexConnectRun = Dorlavex.Master.Models.DorlavexConnectRun;

    using Shared.DateTimeProvider;
    using Shared.Exceptions;

    public class DorlavexConnectJobService : IDorlavexConnectJobService
    {
        private IJobHelper JobHelper { get; }

        private IConnectorRepository ConnectorRepository { get; }

        private IConnectionStrings ConnectionStrings { get; }

        private const string LOG_COMPONENT = "DORLAVEX CONNECT";

        public DorlavexConnectJobService(
            IJobHelper jobHelper,
            IConnectorRepository repository,
            IConnectionStrings connectionStrings)
        {
            this.JobHelper = jobHelper;
            this.ConnectorRepository = repository;
            this.ConnectionStrings = connectionStrings;
        }

        public void Cancel(string jobId)
        {
            // A run with no job ID has nothing to delete, so the call does nothing.
            if (string.IsNullOrEmpty(jobId))
                return;

            // Deleting moves the job to Hangfire's Deleted state, which GetJobStatus reports as
            // Canceled.
            BackgroundJob.Delete(jobId);
        }

        public JobStatus GetJobStatus(string jobId)
        {
            if (string.IsNullOrEmpty(jobId))
                return JobStatus.NotFound;

            switch (this.JobHelper.GetJobStatus(jobId))
            {
                // Scheduled counts as Queued, and any state name not listed here becomes NotFound.
                case "Deleted": return JobStatus.Canceled;
                case "Enqueued": return JobStatus.Queued;
                case "Failed": return JobStatus.Failed;
                case "Processing": return JobStatus.InProgress;
                case "Scheduled": return JobStatus.Queued;
                case "Succeeded": return JobStatus.Complete;
                default: return JobStatus.NotFound;
            }
        }

        public string EnqueueScheduled(int runId, Subdomain subdomain)
        {
            // Hangfire stores the method call with its arguments, so Run stays static and its
            // arguments must be serializable; scheduled enqueues pass isScheduled as true and
            // never run with debug.
            return BackgroundJob.Enqueue(() => Run(runId, true, new JobCancellationToken(false), subdomain, false));
        }

        public string EnqueueManual(int runId, Subdomain subdomain, bool runWithDebug)
        {
            return BackgroundJob.Enqueue(() => Run(runId, false, new JobCancellationToken(false), subdomain, runWithDebug));
        }

        public static void Run(int runId, bool isScheduled, IJobCancellationToken cancellationToken, Subdomain subdomain, bool runWithDebug)
        {
            // The master context used below belongs to this session and is disposed when the job
            // ends.
            using (var context = new AppContext(Shared.App.Session.CurrentSession.CreateExplicit("dorlavex", (string)subdomain, new IsCloudy())))
            {
                var master = context.Master;
                var run = master.DorlavexConnectRunContext.GetByIDOrThrow(runId);
                var version = master.DorlavexConnectVersionContext.GetByIDOrThrow(run.DorlavexConnectVersionID);
                var connectorId = version.DorlavexConnectID;
                var connectorVersion = version.Version;

                var logging = master.DorlavexConnectContext.GetLoggingMdlc(connectorId, connectorVersion, isScheduled);
                // The logging properties are pushed as a scope, so log lines written inside this
                // block carry the connector, version and schedule flag.
                using (NLog.ScopeContext.PushProperty("dorlavexConnect", logging))
                {
                    try
                    {
                        // For a locked organisation the method returns without running, and the
                        // run row is left as it was.
                        var isLocked = Cloudy.IsLockedCloudOrg((string)subdomain);
                        if (isLocked)
                            return;

                        using (var hfCancellationMonitor = new HangfireCancellationMonitor(cancellationToken))
                        {
                            var linkedTokenSource = new System.Threading.CancellationTokenSource();
                            // Registering the token source lets the monitor cancel it when the
                            // Hangfire token signals cancellation, so the engine sees an ordinary
                            // CancellationToken.
                            hfCancellationMonitor.RegisterCancellationTokenSource(linkedTokenSource);

                            hfCancellationMonitor.Start();

                            IMasterSqlConnectionFactory connection = new BoundSqlConnectionFactory(
                                context.GetMasterConnectionString(),
                                new WrappedSqlConnectionFactory());

                            var engine = new DorlavexConnectExecutionEngine(
                                master,
                                Shared.DateTimeProvider.StandardDateTimeProvider.INSTANCE,
                                new ETL.Interfacing.ConnectorRunInfoStation(subdomain),
                                connection);

                            engine.Run(runId, runWithDebug, linkedTokenSource.Token);

                            // After a run finishes, the next version in the sequence runs at once
                            // inside this job; the chain ends when the engine reports none.
                            if (engine.NextVersionIDInSequence.HasValue)
                            {
                                RunNext(master, engine.NextVersionIDInSequence.Value, subdomain, runWithDebug);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Dorlavex.Hangfire.Base.LogException(ex, LOG_COMPONENT, Dorlavex.Hangfire.Base.GetMasterConnectionString((string)subdomain), true);
                    }
                }
            }
        }

        private static void RunNext(MasterContext master, int dorlavexConnectVersionId, Subdomain subdomain, bool runWithDebug)
        {
            try
            {
                // The new row carries only the version ID; Run is given the ID the row has after
                // Create.
                var run = new DorlavexConnectRun()
                {
                    DorlavexConnectVersionID = dorlavexConnectVersionId
                };

                master.DorlavexConnectRunContext.Create(run);

                // The chained run is marked as scheduled and recurses through Run, so a long
                // sequence deepens the call stack and keeps the outer session open until the chain
                // ends.
                Run(run.ID, true, new JobCancellationToken(false), subdomain, runWithDebug);
            }
            catch (Exception ex)
            {
                Dorlavex.Hangfire.Base.LogException(ex, LOG_COMPONENT, Dorlavex.Hangfire.Base.GetMasterConnectionString((string)subdomain), true);
            }
        }
    }
}
