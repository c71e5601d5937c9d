/*
 * Runs QueueBuildAndUpdateStatusWithNewScope in the caller's thread, so the database lock, the
 * status checks, the Hangfire job creation and the QueuedToBuild update all finish before Apply
 * returns.
 */
using System;
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    internal class SynchronousEnqueueStrategy : IEnqueueStrategy
    {
        public SynchronousEnqueueStrategy(IBuildJobService buildJobService)
        {
            BuildJobService = buildJobService;
        }

        private IBuildJobService BuildJobService { get; }

        public void Apply(Subdomain subdomain, BuildRequest buildRequest, DateTimeOffset? scheduleFor = null)
        {
            // With a time, the created Hangfire job is scheduled for that time; without one, it
            // goes on the default queue, since high priority is always off here.
            if (scheduleFor != null)
            {
                BuildJobService.ScheduleBuildSynchronously(subdomain, buildRequest, BuildRequestOptions.Default, scheduleFor.Value);
            }
            else
            {
                BuildJobService.QueueBuildSynchronously(subdomain, buildRequest, BuildRequestOptions.Default, highPriority: false);
            }
        }
    }
}
