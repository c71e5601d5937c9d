using System;
using Autofac;
using Hangfire;
using NLog;
using Dorlavex.Hangfire;
using static Dorlavex.Hangfire.JobHelper;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Loggers.DatabaseETLFeatures;
using Dorlavex.Models.Master;
using Dorlavex.Sync.Entities;
using Shared.App;
using Shared.App.Session;

namespace Dorlavex.Models.Hangfire
{
    // ReSharper disable once InconsistentNaming
    public class DatabaseETLFeaturesLogging
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DatabaseETLFeaturesLogging(IJobHelper jobHelper, IIsCloudy isCloudy, IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            this.JobHelper = jobHelper;
            this.IsCloudy = isCloudy;
            this.ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        private IIsCloudy IsCloudy { get;  }

        private IJobHelper JobHelper { get; }

        private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

        /// <summary>
        /// Creates a logger for an Organisation which will log the Master and Sync
        /// </summary>
        /// <param name="subdomain">Subdomain of the organisation</param>
        [Queue("foxtrot")]
        public void LogOrganisationDatabases(string subdomain)
        {
            // Check if we are in an on-premises or a standard cloud environment. Don't run log the organisation if not.
            if (!this.IsCloudy.Is) return;

            // Each organisation runs in its own scope keyed by its subdomain, so resolved services
            // and the app context stay bound to that organisation and are disposed after the log.
            using (var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex"))
            using (var dorlavexUserAppContext = new Dorlavex.AppContext(
                scope.Resolve<ICurrentSession>(), null, null, null, null)
            ) // Can't hit here if we are cloudy and the cloudy org is locked
            {
                var organisationProvider = scope.Resolve<IOrganisationProvider>();
                var isolatedReadCommittedSyncSqlConnectionFactory = scope.Resolve<IIsolatedReadCommittedSyncSqlConnectionFactory>();
                var syncItemRepository = scope.Resolve<ISyncItemRepository>();
                var customPeriodRepository = scope.Resolve<ICustomPeriodRepository>();
                var calendarContext = scope.Resolve<ICalendarContext>();

                // The organisation logger gets its master repositories from the app context and
                // its sync and calendar services from the scope; both come from the same session.
                new OrganisationLogger(
                        organisationProvider.Organisation,
                        dorlavexUserAppContext.Master.DatabaseRepository,
                        dorlavexUserAppContext.Master.Sources,
                        dorlavexUserAppContext.Master.Items,
                        dorlavexUserAppContext.Master.SyncScripts,
                        dorlavexUserAppContext.Master.CustomActions,
                        dorlavexUserAppContext.Master.Version,
                        dorlavexUserAppContext.Master.DatabaseSettings,
                        dorlavexUserAppContext.Master.SyncScriptLogs,
                        isolatedReadCommittedSyncSqlConnectionFactory,
                        syncItemRepository,
                        customPeriodRepository,
                        dorlavexUserAppContext.Rebates.Project,
                        calendarContext,
                        dorlavexUserAppContext.Master.SyncSourceRepository)
                    .Log();
            }
        }

        /// <summary>
        /// Runs each HangfireOrganisation into a new task
        /// </summary>
        [Queue("foxtrot")]
        public void ScheduleOrganisations()
        {
            // Check if we are in an on-premises or a standard cloud environment. Don't run schedule organisations if not.
            if (!this.IsCloudy.Is) return;

            try
            {
                // One job is queued per organisation, so a failure in one organisation's logging
                // does not stop the others.
                var databaseETLOrganisations = this.JobHelper.GetHangfireOrganisations(true, true, true);

                foreach (var org in databaseETLOrganisations)
                {
                    BackgroundJob.Enqueue<DatabaseETLFeaturesLogging>(databaseETLFeatures
                        => databaseETLFeatures.LogOrganisationDatabases(org.Subdomain));
                }
            }
            catch (Exception exception)
            {
                // Only failures while listing organisations or enqueuing land here; errors inside
                // the queued jobs are handled by Hangfire.
                Logger.Error(exception);
            }
        }
    }
}
