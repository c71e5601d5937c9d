/*
 * Enqueues runs by run ID and subdomain and returns a job ID string that the status and cancel
 * calls take.
 */
using Dorlavex.Identity;

namespace Dorlavex.Jobs.DorlavexConnects
{
    public interface IDorlavexConnectJobService
    {
        void Cancel(string jobId);
        JobStatus GetJobStatus(string jobId);
        string EnqueueScheduled(int runId, Subdomain subdomain);
        string EnqueueManual(int runId, Subdomain subdomain, bool runWithDebug);
    }
}
