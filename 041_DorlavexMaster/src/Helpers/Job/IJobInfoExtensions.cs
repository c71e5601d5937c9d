using System.Collections.Generic;
using Shared.Exceptions;
using Shared.Job;
using Shared.Validation;

namespace Dorlavex.Master.Helpers.Job
{
    static class IJobInfoExtensions
    {
        /// <summary>
        /// Checks if a new job run can be started. Job will not execute
        /// if a job is running (Queued or In Progress)
        /// </summary>
        /// <param name="job"></param>
        /// <exception cref="NotValidException"></exception>
        public static void CheckCanStartNewRun(this IJobInfo job)
        {
            if (job.JobStatus == "Queued" || job.JobStatus == "In Progress")
            {
                var messages = new List<Message>
                {
                    new Message("An execution is already in progress, please refresh the page.")
                };
                throw new NotValidException(new Report(job.JobType, job.ID.ToString(), messages));
            }
        }
    }
}
