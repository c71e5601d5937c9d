/*
 * Starts custom actions manually or on a schedule and returns a JobID that the status and cancel
 * calls take.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Jobs.CustomActions
{
    public interface ICustomActionsJobService
    {
        void Cancel(JobID jobID);
        JobStatus GetJobStatus(JobID jobID);
        JobID RunManual(int customActionID);
        JobID RunScheduled(int customActionID);
    }
}
