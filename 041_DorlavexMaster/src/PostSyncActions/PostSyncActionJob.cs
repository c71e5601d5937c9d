using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions.Jobs;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// The latest execution job of a post-sync action, as kept on its script row (JobID, JobStatus,
    /// JobMessage and the submitted, start and finish times).
    /// </summary>
    public class PostSyncActionJob
    {
        public PostSyncActionJob(JobId id, JobStatus status, string message, Maybe<DateTime> submitted, Maybe<DateTime> started, Maybe<DateTime> finished)
        {
            ID = id;
            Status = status;
            Message = message;
            Submitted = submitted;
            Started = started;
            Finished = finished;
        }

        public PostSyncActionJob(string id, string status, string message, Maybe<DateTime> submitted, Maybe<DateTime> started, Maybe<DateTime> finished)
            : this(JobId.From(id), JobStatus.From(status), message, submitted, started, finished)
        {
        }

        public JobId ID { get; }
        public JobStatus Status { get; private set; }
        public string Message { get; }
        public Maybe<DateTime> Submitted { get; }
        public Maybe<DateTime> Started { get; }
        public Maybe<DateTime> Finished { get; }

        /// <summary>
        /// A job is active while it waits in the queue or runs.
        /// </summary>
        public bool IsActive => Status == JobStatus.Queued || Status == JobStatus.InProgress;

        public static PostSyncActionJob CreateQueued(JobId jobId)
            => new PostSyncActionJob(jobId, JobStatus.Queued, null, DateTime.UtcNow, Maybe<DateTime>.None, Maybe<DateTime>.None);

        public void Cancel()
        {
            Status = JobStatus.Canceled;
        }
    }
}
