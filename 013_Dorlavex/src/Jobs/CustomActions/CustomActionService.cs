/*
 * Schedules and tracks background runs of custom actions for one organisation. It pairs a
 * CustomActionContext, which stores each action's job status, message and job ID, with an
 * ICustomActionsJobService, which enqueues, queries and cancels the matching jobs. The enqueue
 * methods mark the record Queued before enqueuing and store the returned job ID afterwards.
 * CancelHungCustomActions and CancelRunningJob bring the stored status back in line with what the
 * job service reports.
 */
using NLog;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using System.Linq;

namespace Dorlavex.Jobs.CustomActions
{
    public class CustomActionService : Dorlavex.Hangfire.Base
    {
        public CustomActionService(CustomActionContext customActionContext, ICustomActionsJobService customActionJobService)
        {
            CustomActionContext = customActionContext;
            CustomActionJobService = customActionJobService;
        }

        CustomActionContext CustomActionContext { get; }
        ICustomActionsJobService CustomActionJobService { get; }

        public static ICustomActionsJobService CreateCustomActionsJobService(string username, Organisation organisation)
        {
            return new Hangfire.HangfireCustomActionsJobService(username, organisation.Subdomain);
        }

        /// <summary>
        /// Create the CustomActionService to schedule for a particular Organisation
        /// </summary>
        public static CustomActionService Create(CustomActionContext customActionContext, string username, Organisation organisation)
        {
            var customActionJobService = CreateCustomActionsJobService(username, organisation);
            return new CustomActionService(customActionContext, customActionJobService);
        }

        public static CustomActionService Create(AppContext appContext)
        {
            // The Organisation is filled from the app context's connection strings and IDs, but
            // only its Subdomain reaches the job service, through CreateCustomActionsJobService.
            var organisation = new Organisation
            {
                CRMConnectionString = appContext.GetCRMConnectionString(),
                MasterConnectionString = appContext.GetMasterConnectionString(),
                RebatesConnectionString = appContext.GetRebatesConnectionString(),
                SyncConnectionString = appContext.GetSyncConnectionString(),
                Subdomain = appContext.Subdomain,
                OrgGuid = appContext.Master.Organisation.ID
            };
            return Create(appContext.Master.CustomActions, appContext.Username, organisation);
        }

        #region Actions

        public void CancelHungCustomActions()
        {
            // Only records that already hold a job ID are checked, so a record still waiting for
            // UpdateJobID after enqueue is skipped.
            var hungCustomActions = CustomActionContext
                .GetAll()
                .Where(i => i.JobID != null)
                .ToList();
            foreach (var customAction in hungCustomActions)
            {
                bool customActionsMarkedAsInProgress = customAction.JobStatus == "Queued" || customAction.JobStatus == "In Progress";
                var job = CustomActionJobService.GetJobStatus(customAction.JobID);
                bool jobsSaysActionIsRunning = job == JobStatus.Queued || job == JobStatus.InProgress;
                // A record fails when its stored status is Queued or In Progress but the job
                // reports any other status. For example, a stored "In Progress" whose job is no
                // longer Queued or InProgress is set to failed with the abort message.
                if (customActionsMarkedAsInProgress && !jobsSaysActionIsRunning)
                {
                    Logger.Info("[CUSTOM ACTION {customAction.id}, JOB {job.id} HUNG]", customAction.ID, customAction.JobID);
                    CustomActionContext.SetToFailed(customAction.ID, "Background process has aborted.", false);
                }
            }
        }

        public void CancelRunningJob(int customActionID)
        {
            var customAction = CustomActionContext.GetByID(customActionID, false);
            // Runs that have not started (blank status, Queued, or no job ID) are marked Canceled
            // directly in the record; a run past Queued keeps its stored status here.
            if (string.IsNullOrWhiteSpace(customAction.JobStatus) || customAction.JobStatus == "Queued" || !customAction.JobID.HasValue)
            {
                customAction.JobStatus = "Canceled";
                customAction.JobMessage = "Execution Cancelled.";
                CustomActionContext.Update(customAction);
            }
            Logger.Info("[CUSTOM ACTION {customAction.id}, JOB {job.id} CANCELLED]", customAction.ID, customAction.JobID);
            // Cancel is called on every path with whatever job ID the record holds, including
            // none.
            CustomActionJobService.Cancel(customAction.JobID);
        }

        /// <summary>
        /// Enqueue a Hangfire job to run the associated Custom Action.
        /// </summary>
        /// <param name="customActionID">ID of the custom action to run.</param>
        public void EnqueueRunCodeManually(int customActionID)
        {
            // The check comes before any state change, and the status is set to Queued before the
            // job is created.
            CustomActionContext.CheckCanStartNewRun(customActionID);
            CustomActionContext.SetToQueued(customActionID);
            var jobID = CustomActionJobService.RunManual(customActionID);
            Logger.Info("[CUSTOM ACTION {customAction.id}, JOB {job.id} QUEUED]", customActionID, jobID);
            // The job ID exists only once RunManual returns, so it is stored last; until then
            // CancelHungCustomActions ignores this record.
            CustomActionContext.UpdateJobID(customActionID, jobID);
        }

        /// <summary>
        /// Enqueue a Hangfire job to run the associated Custom Action.
        /// </summary>
        /// <param name="customActionID">ID of the custom action to run.</param>
        public void EnqueueScheduled(int customActionID)
        {
            CustomActionContext.CheckCanStartNewRun(customActionID);
            CustomActionContext.SetToQueued(customActionID);
            // The sequence matches EnqueueRunCodeManually, but the job service's scheduled entry
            // point is used.
            var jobID = CustomActionJobService.RunScheduled(customActionID);
            Logger.Info("[CUSTOM ACTION {customAction.id}, JOB {job.id} QUEUED]", customActionID, jobID);
            CustomActionContext.UpdateJobID(customActionID, jobID);
        }

        #endregion Actions

    }
}
