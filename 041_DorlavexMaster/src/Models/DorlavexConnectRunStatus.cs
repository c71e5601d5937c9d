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
        None
    }
}
