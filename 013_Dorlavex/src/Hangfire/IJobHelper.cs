/*
 * Reads Hangfire organisations and job state; by default the list leaves out locked, disabled and
 * frozen organisations unless the caller passes false for a flag.
 */
using System.Collections.Generic;

namespace Dorlavex.Hangfire
{
    public interface IJobHelper
    {
        List<JobHelper.HangfireOrganisation> GetHangfireOrganisations(bool excludeLockedOrgs = true, bool excludeDisabledOrgs = true, bool excludeFrozenOrgs = true);
        JobHelper.HangfireOrganisation GetHangfireOrganisation(string subdomain);
        string GetJobStatus(string jobID);
        bool IsJobEnqueuedProcessingOrScheduled(string jobID);
    }
}
