using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Autofac;
using Hangfire;
using Hangfire.Server;
using Shared.App;
using Shared.App.Session;
using System;
using System.Threading;

namespace Dorlavex.Hangfire
{
    public partial class CRMUpdate : Base
    {
        private const string LOG_COMPONENT = "CRM_UPDATE";

        public CRMUpdate(IJobHelper jobHelper, IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            JobHelper = jobHelper;
            ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        private IJobHelper JobHelper { get; }
        private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

        /// <summary>
        /// The status is set first, then the Hangfire job is deleted. A running job sees the
        /// deletion through its cancellation token.
        /// </summary>
        public static void CancelCRMUpdate(int updateID, AppContext appContext)
        {
            appContext.CRM.Updates.SetToCancelledIfQueued(updateID);
            BackgroundJob.Delete(appContext.CRM.Updates.GetByID(updateID).JobID);
        }

        /// <summary>
        /// Queues a run of the given update, or of a new manual update when none is given, as the
        /// context's user. The update is marked Queued with the Hangfire job ID, so it can be
        /// cancelled while it waits. Returns the update's ID.
        /// </summary>
        public static int QueueCRMUpdate(AppContext appContext, Dorlavex.CRM.Models.Update update)
        {
            if (update == null)
            {
                update = new Dorlavex.CRM.Models.Update { Type = "Manual", Status = "Queued" };
                appContext.CRM.Updates.Create(update);
            }

            var updateID = update.ID;
            var username = appContext.Username;
            var subdomain = appContext.Subdomain?.Value;
            update.JobID = BackgroundJob.Enqueue<CRMUpdate>(crmUpdate => crmUpdate.RunCRMUpdate(updateID, username, subdomain, JobCancellationToken.Null));
            update.Status = "Queued";
            appContext.CRM.Updates.Update(update);

            return updateID;
        }

        /// <summary>
        /// Queue an update
        /// </summary>
        /// <param name="subdomain">Organisation subdomain</param>
        public void Enqueue(string subdomain)
        {
            try
            {
                if (Cloudy.IsLockedCloudOrg(subdomain))
                    return;

                // Runs as "dorlavex" because the check is organisation-wide.
                using (var scopedJobContainer = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex"))
                using (var appContext = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, scopedJobContainer.Resolve<IIsCloudy>()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                {
                    var licenceSettingContext = scopedJobContainer.Resolve<ILicenceSettingContext>();

                    if (!licenceSettingContext.IsCRMEnabled)
                        return;

                    // An update is queued only if it is scheduled, overdue, and the update context
                    // allows a new one to start.
                    var update = appContext.CRM.Updates.GetScheduledUpdate();
                    // Check an update is scheduled and enough time has passed since the last update
                    if (update != null && update.NextRun != null && update.NextRun < DateTime.UtcNow && appContext.CRM.Updates.CheckCanStartNewUpdate())
                        QueueCRMUpdate(appContext, update);
                }
            }
            catch (Exception exception)
            {
                LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain));
            }
        }

        /// <summary>
        /// Run the given update
        /// </summary>
        /// <param name="updateID">The ID of the update to run</param>
        /// <param name="username">The username of the user who queued the update</param>
        /// <param name="subdomain">Organisation subdomain</param>
        /// <param name="cancellationToken">CancellationToken for the update</param>
        [Queue("alpha")]
        public void RunCRMUpdate(int updateID, string username, string subdomain, IJobCancellationToken cancellationToken)
        {
            using (var appContext = new AppContext(CurrentSession.CreateExplicit(username, subdomain, new IsCloudy()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
            {
                var databaseName = appContext.GetSyncDatabaseName();
                var overwriteExisting = appContext.Master.SystemSettingsRepository.CRM_OverwriteExistingValues;
                // The internal source lets the Hangfire token be passed to UpdateContacts as a
                // standard CancellationToken.
                var internalCancellationToken = new CancellationTokenSource();

                var cancellationMonitor = new HangfireCancellationMonitor(cancellationToken);
                cancellationMonitor.RegisterCancellationTokenSource(internalCancellationToken);
                cancellationMonitor.Start();

                appContext.CRM.Updates.UpdateContacts(updateID, databaseName, overwriteExisting, internalCancellationToken.Token);

                // Monitoring stops before the next run is set, so cancellation only affects the
                // contact update.
                cancellationMonitor.Dispose();

                // The update is re-read so the next run is worked out from its state after the
                // contact update.
                var update = appContext.CRM.Updates.GetByID(updateID);
                appContext.CRM.Updates.SetNextRunIfScheduled(update);
            }
        }

        public void Schedule()
        {
            try
            {
                // One Enqueue job per organisation. Each job checks its own scheduled update.
                foreach (var org in JobHelper.GetHangfireOrganisations(true, true, true))
                {
                    BackgroundJob.Enqueue<CRMUpdate>(crmUpdate => crmUpdate.Enqueue(org.Subdomain));
                }
            }
            catch (Exception exception)
            {
                Cloudy.LogException(exception, null, LOG_COMPONENT, "Error scheduling CRM updates.");
            }
        }
    }
}
