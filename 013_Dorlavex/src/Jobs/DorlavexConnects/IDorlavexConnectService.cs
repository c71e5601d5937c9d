/*
 * Enqueues by connect ID and version instead of run ID, returns nothing, and adds a sweep for hung
 * jobs.
 */
using Dorlavex.Identity;

namespace Dorlavex.Jobs.DorlavexConnects
{
    public interface IDorlavexConnectService
    {
        void CancelHungJobs();
        void Cancel(string jobId);
        void EnqueueScheduled(int dorlavexConnectId, int version, Subdomain subdomain);
        void EnqueueManual(int dorlavexConnectId, int version, Subdomain subdomain, bool runWithDebug);
    }
}
