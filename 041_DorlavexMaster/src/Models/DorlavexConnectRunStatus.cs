namespace Dorlavex.Master.Models
{
    public enum DorlavexConnectRunStatus
    {
        Submitted,
        Queued,
        Started,
        Finished,
        Cancelled,
        Failed,
        None,

        /// <summary>A cancellation was asked for and the job has not stopped yet.</summary>
        Canceling,

        // The job service's names for the same stored values.
        InProgress = Started,
        Complete = Finished,
        Canceled = Cancelled
    }
}
