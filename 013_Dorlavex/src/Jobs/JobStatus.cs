/*
 * Six job states, from NotFound and Queued through to finished outcomes.
 */
namespace Dorlavex.Jobs
{
    public enum JobStatus
    {
        NotFound,
        Queued,
        InProgress,
        Complete,
        Failed,
        Canceled
    }
}
