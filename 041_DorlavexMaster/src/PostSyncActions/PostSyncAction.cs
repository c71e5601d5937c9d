/*
 * Models a post-sync action: its name, SQL, enabled flag, optional staging item template, optional
 * execution job and its history. CanBeQueued and CanBeCancelled are derived from the current
 * execution job. Queue and CancelExecution check those properties first and throw
 * InvalidOperationException when the check fails, so callers can test the property beforehand to
 * avoid the exception. Queue replaces the job with a new queued one, while CancelExecution changes
 * the existing job in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// - ModifiedOn is set by the database
    /// - StagingItemTemplate is optional
    /// </summary>
    public class PostSyncAction
    {
        /// <summary>
        /// Constructs a PostSyncAction without the staging item template
        /// </summary>
        public PostSyncAction(PostSyncActionId id, PostSyncActionName name, bool isEnabled, PostSyncActionSql sql, DateTime modifiedOn)
            : this(id, name, isEnabled, sql, modifiedOn, Maybe<PostSyncActionJob>.None, Maybe<StagingItemTemplate>.None, Enumerable.Empty<PostSyncActionHistory>())
        { }

        /// <summary>
        /// Stores every argument as given with no validation; histories is held as the passed
        /// sequence, so a lazy enumerable is evaluated again on each read of
        /// PostSyncActionHistories.
        /// </summary>
        public PostSyncAction(PostSyncActionId id, PostSyncActionName name, bool isEnabled, PostSyncActionSql sql, DateTime modifiedOn, Maybe<PostSyncActionJob> executionJob, Maybe<StagingItemTemplate> stagingItemTemplate, IEnumerable<PostSyncActionHistory> histories)
        {
            ID = id;
            Name = name;
            IsEnabled = isEnabled;
            Sql = sql;
            ModifiedOn = modifiedOn;
            StagingItemTemplate = stagingItemTemplate;
            ExecutionJob = executionJob;
            PostSyncActionHistories = histories;
        }

        public PostSyncActionId ID { get; set; }
        public PostSyncActionName Name { get; set; }
        public bool IsEnabled { get; set; }
        public PostSyncActionSql Sql { get; set; }
        public DateTime ModifiedOn { get; set; }
        public Maybe<PostSyncActionJob> ExecutionJob { get; set; }
        public Maybe<StagingItemTemplate> StagingItemTemplate { get; set; }

        public IEnumerable<PostSyncActionHistory> PostSyncActionHistories { get;  }

        /// <summary>
        /// Queueing is allowed when there is no job or the current job is no longer active; a job
        /// whose IsActive is true blocks a second queue.
        /// </summary>
        public bool CanBeQueued => ExecutionJob.HasNoValue || !ExecutionJob.Value.IsActive;

        /// <summary>
        /// True when there is no job or the job is still in Queued status; a job in any other
        /// status cannot be cancelled through this model.
        /// </summary>
        public bool CanBeCancelled => ExecutionJob.HasNoValue || ExecutionJob.Value.Status == JobStatus.Queued;
        public void Queue(JobId jobId)
        {
            if (!CanBeQueued)
            {
                throw new InvalidOperationException("An execution is already in progress, please refresh the page.");
            }

            // Overwrites any previous, inactive job with a new queued one under the given id.
            ExecutionJob = PostSyncActionJob.CreateQueued(jobId);
        }

        public void CancelExecution()
        {
            if (!CanBeCancelled)
            {
                throw new InvalidOperationException("Job cancellation failed. No job is queued.");
            }
            // Cancels the current job object in place rather than assigning a new ExecutionJob.
            ExecutionJob.Value.Cancel();
        }
    }
}
