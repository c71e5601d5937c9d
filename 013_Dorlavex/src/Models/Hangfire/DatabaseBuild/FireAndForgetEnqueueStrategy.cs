/*
 * Hands each build to Hangfire as a background job, so Apply returns before the database is locked
 * or marked queued; the status checks in QueueBuildAndUpdateStatusWithNewScope run later, inside
 * that job.
 */
using System;
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    internal class FireAndForgetEnqueueStrategy : IEnqueueStrategy
    {
        public FireAndForgetEnqueueStrategy(IBuildJobService buildJobService)
        {
            BuildJobService = buildJobService;
        }
        private IBuildJobService BuildJobService { get; }
        public void Apply(Subdomain subdomain, BuildRequest buildRequest, DateTimeOffset? scheduleFor = null)
        {
            // A schedule time creates a delayed Hangfire job; without one the job is enqueued at
            // once, and high priority is always off here.
            if (scheduleFor != null)
            {
                BuildJobService.ScheduleBuildFireAndForget(subdomain, buildRequest, BuildRequestOptions.Default, scheduleFor.Value);
            }
            else
            {
                BuildJobService.QueueBuildFireAndForget(subdomain, buildRequest, BuildRequestOptions.Default, highPriority: false);
            }
        }
    }
}
