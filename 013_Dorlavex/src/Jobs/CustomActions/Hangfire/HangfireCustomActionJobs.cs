/*
 * Hangfire job entry points that each run one custom action inside a fresh AppContext built for
 * the given user and subdomain. Each opens a logging scope that carries the run's logging context.
 * It then bridges Hangfire's job cancellation token to a CancellationTokenSource through a
 * cancellation monitor and hands that token to the custom action helpers. The scheduled variant
 * first skips locked cloud organisations, and exceptions are logged under the CUSTOM ACTION
 * component instead of propagating.
 */
using Hangfire;
using Dorlavex.Models.Master;
using Dorlavex.Hangfire;
using Dorlavex.Master.Helpers.CustomAction;
using Shared.App.Session;
using System;

namespace Dorlavex.Jobs.CustomActions.Hangfire
{
    public static class HangfireCustomActionJobs
    {
        const string LOG_COMPONENT = "CUSTOM ACTION";
        public static void RunManual(int customActionID, string username, string subdomain, IJobCancellationToken cancellationToken)
        {
            using (var appContext = new AppContext(CurrentSession.CreateExplicit(username, subdomain, new IsCloudy())))
            {
                // The second argument is false here and true in RunScheduled, which is the only
                // difference between the two setups.
                LoggingMDLC loggingMDLC = appContext.Master.CustomActions.GetRunLoggingMDLC(customActionID, false, true, default(Dorlavex.Master.Helpers.CustomAction.CustomActionsJobService));
                using (NLog.ScopeContext.PushProperty("customActionID", loggingMDLC))
                {
                    try
                    {
                        using (var cancellationMonitor = new Dorlavex.Hangfire.HangfireCancellationMonitor(cancellationToken))
                        {
                            // The source is registered before Start, and the action receives
                            // cts.Token rather than the Hangfire token itself.
                            var cts = new System.Threading.CancellationTokenSource();
                            cancellationMonitor.RegisterCancellationTokenSource(cts);
                            cancellationMonitor.Start();
                            appContext.Master.CustomActions.RunManually(customActionID, cts.Token);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with the subdomain's master connection string
                        // and not rethrown, so the method returns normally even when the run
                        // fails.
                        Base.LogException(ex, LOG_COMPONENT, Base.GetMasterConnectionString(subdomain), true);
                    }
                }
            }
        }

        public static void RunScheduled(int customActionID, string username, string subdomain, IJobCancellationToken cancellationToken)
        {
            using (var appContext = new AppContext(CurrentSession.CreateExplicit(username, subdomain, new IsCloudy())))
            {
                LoggingMDLC loggingMDLC = appContext.Master.CustomActions.GetRunLoggingMDLC(customActionID, true, true, default(Dorlavex.Master.Helpers.CustomAction.CustomActionsJobService));
                using (NLog.ScopeContext.PushProperty("customActionID", loggingMDLC))
                {
                    try
                    {
                        // A locked cloud organisation returns without running the action. The
                        // check happens after the logging scope is opened and logs nothing itself.
                        if (Cloudy.IsLockedCloudOrg(subdomain))
                        {
                            return;
                        }

                        using (var cancellationMonitor = new Dorlavex.Hangfire.HangfireCancellationMonitor(cancellationToken))
                        {
                            var cts = new System.Threading.CancellationTokenSource();
                            cancellationMonitor.RegisterCancellationTokenSource(cts);
                            cancellationMonitor.Start();
                            appContext.Master.CustomActions.RunAsJob(customActionID, cts.Token);
                        }
                    }
                    catch (Exception ex)
                    {
                        Base.LogException(ex, LOG_COMPONENT, Base.GetMasterConnectionString(subdomain), true);
                    }
                }
            }
        }
    }
}
