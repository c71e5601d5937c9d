/*
 * Hangfire jobs that run per-organisation migrations. Schedule fetches the organisation list from
 * the job helper and runs the cell comment migration for each organisation in turn, directly
 * rather than as enqueued jobs. MigrateCellComments opens an explicit session scope for the
 * subdomain, resolves the metadata cache and cell comment service from it, and runs the migration.
 */
using System;
using Autofac;
using Hangfire;
using Dorlavex.Hangfire;
using static Dorlavex.Hangfire.JobHelper;
using Dorlavex.Master.CellComments;
using Shared.App.Session;
using NLog;
using Dorlavex.Master.Caches;

namespace Dorlavex.Models.Hangfire
{
    public class MigrationJobs
    {
        public const string RECURRING_JOB_NAME = "migrations";

        public MigrationJobs(IJobHelper jobHelper, IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            this.JobHelper = jobHelper;
            this.ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        public IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }
        private IJobHelper JobHelper { get; }
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Schedule()
        {
            try
            {
                var auditPublisherScheduleOrgs = this.JobHelper.GetHangfireOrganisations(
                    true,
                    true,
                    true);

                foreach (var org in auditPublisherScheduleOrgs)
                {
                    // MigrateCellComments catches and logs its own exceptions, so one failing
                    // organisation does not stop the loop, and the outer catch only sees failures
                    // from fetching organisations.
                    MigrateCellComments(org.Subdomain);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        [Queue("foxtrot")]
        public void MigrateSyncItemColumnsToStorage(string subdomain)
        {
        }

        [Queue("foxtrot")]
        public void MigrateCellComments(string subdomain)
        {
            // Added in 23.3.16.0
            try
            {
                using var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex");

                // Tags log lines from this migration with the subdomain, logging a null subdomain
                // as a dash.
                using var mappingScope = ScopeContext.PushProperty("subdomain", subdomain ?? "-");

                var databaseMetadataCache = scope.Resolve<IDatabaseMetadataCache>();
                var cellCommentService = scope.Resolve<ICellCommentService>();
                cellCommentService.Migrate(databaseMetadataCache);
            }
            catch(Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
    
}
