using Hangfire;
using Dorlavex.Master.Models;

namespace Dorlavex.Jobs.CustomActions.Hangfire
{
    /// <summary>
    /// Runs custom actions as Hangfire jobs for one user and subdomain: enqueues the static
    /// HangfireCustomActionJobs runs, deletes jobs, and turns Hangfire state names into JobStatus.
    /// </summary>
    public class HangfireCustomActionsJobService : ICustomActionsJobService
    {
        public HangfireCustomActionsJobService(string username, string subdomain)
        {
            Username = username;
            Subdomain = subdomain;
        }

        private string Username { get; }
        private string Subdomain { get; }

        public void Cancel(JobID jobID)
        {
            // No job ID means no Hangfire job was ever recorded, so there is nothing to delete.
            if (!jobID.HasValue)
                return;

            BackgroundJob.Delete(jobID);
        }

        public JobStatus GetJobStatus(JobID jobID)
        {
            if (!jobID.HasValue)
                return JobStatus.NotFound;

            switch (new global::Dorlavex.Hangfire.JobHelper().GetJobStatus(jobID))
            {
                case "Deleted": return JobStatus.Canceled;
                case "Enqueued": return JobStatus.Queued;
                case "Failed": return JobStatus.Failed;
                case "Processing": return JobStatus.InProgress;
                case "Scheduled": return JobStatus.Queued;
                case "Succeeded": return JobStatus.Complete;
                default: return JobStatus.NotFound;
            }
        }

        public JobID RunManual(int customActionID)
        {
            var username = Username;
            var subdomain = Subdomain;
            return JobID.Create(BackgroundJob.Enqueue(() => HangfireCustomActionJobs.RunManual(customActionID, username, subdomain, JobCancellationToken.Null)));
        }

        public JobID RunScheduled(int customActionID)
        {
            var username = Username;
            var subdomain = Subdomain;
            return JobID.Create(BackgroundJob.Enqueue(() => HangfireCustomActionJobs.RunScheduled(customActionID, username, subdomain, JobCancellationToken.Null)));
        }
    }
}
