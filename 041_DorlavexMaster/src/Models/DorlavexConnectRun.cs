#nullable enable

using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    //It's called dorlavexConnect run, as opposed to job. It is submitted to a job, but
    //barring retries which would become a property of the job, there's often more than
    //one request (job) per run.
    //This is also a better name for the database context, as it might not be a job -
    //just a run. Jobs are an implementation detail.
    public static class DorlavexConnectRunStatusExtensions
    {
        /// <summary>
        /// Submitted, Queued and Started count as unfinished; every other status, including any added
        /// later, counts as completed.
        /// </summary>
        public static bool HasNotCompleted(this DorlavexConnectRunStatus self)
        {
            return self == DorlavexConnectRunStatus.Submitted
                || self == DorlavexConnectRunStatus.Queued
                || self == DorlavexConnectRunStatus.Started;
        }

        /// <summary>
        /// Always the exact inverse of HasNotCompleted.
        /// </summary>
        public static bool HasCompleted(this DorlavexConnectRunStatus self)
        {
            return !self.HasNotCompleted();
        }
    }

    /// <summary>
    /// One run of a connector version; the job timestamps trace its progress.
    /// </summary>
    public class DorlavexConnectRun
    {
        public int ID { get; set; }

        /// <summary>
        /// Required has no effect on an int; an unset value is 0.
        /// </summary>
        [Required]
        public int DorlavexConnectVersionID { get; set; }

        public string? ActualChannel { get; set; }
        /// <summary>
        /// 128 characters, matching the version's Branch limit.
        /// </summary>
        [MaxLength(128)]
        public string? ActualBranch { get; set; }
        [Required]
        public DateTimeOffset JobSubmitted { get; set; }
        /// <summary>
        /// Null until the job starts or finishes.
        /// </summary>
        public DateTimeOffset? JobStarted { get; set; }
        public DateTimeOffset? JobFinished { get; set; }
        /// <summary>
        /// Stored as a plain string, capped at 50 like the JobID type.
        /// </summary>
        [MaxLength(50)]
        public string? JobID { get; set; }
        public DorlavexConnectRunStatus JobStatus { get; set; }
        public string? JobMessage { get; set; }
    }

    /// <summary>
    /// Same as DorlavexConnectRun but without JobMessage, and with no validation rules.
    /// </summary>
    public class DorlavexConnectRunInfo
    {
        public int ID { get; set; }
        public int DorlavexConnectVersionID { get; set; }

        public string? ActualChannel { get; set; }
        public string? ActualBranch { get; set; }

        public DateTimeOffset JobSubmitted { get; set; }
        public DateTimeOffset? JobStarted { get; set; }
        public DateTimeOffset? JobFinished { get; set; }
        public string? JobID { get; set; }
        public DorlavexConnectRunStatus JobStatus { get; set; }
    }
}
