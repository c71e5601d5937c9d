using Dorlavex.Identity;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using System;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    /// <summary>
    /// Queues, schedules and cancels database builds. The FireAndForget variants return before the
    /// build finishes; the Synchronously variants wait.
    /// </summary>
    public interface IBuildJobService
    {
        /// <summary>
        /// Returns whether the cancel took effect for the job ID given.
        /// </summary>
        bool CancelBuild(string buildJobID);

        /// <summary>
        /// highPriority is passed to the queueing step only; the schedule methods have no priority
        /// flag.
        /// </summary>
        void QueueBuildFireAndForget(
            Subdomain subdomain,
            BuildRequest buildRequest,
            BuildRequestOptions buildRequestOptions,
            bool highPriority
        );

        /// <summary>
        /// Same arguments as QueueBuildFireAndForget, but waits for the result.
        /// </summary>
        void QueueBuildSynchronously(
            Subdomain subdomain,
            BuildRequest buildRequest,
            BuildRequestOptions buildRequestOptions,
            bool highPriority
        );

        /// <summary>
        /// Attempt to schedule a new database build given a build request.
        /// </summary>
        void ScheduleBuildFireAndForget(
            Subdomain subdomain,
            BuildRequest buildRequest,
            BuildRequestOptions buildRequestOptions,
            DateTimeOffset enqueueAt
        );

        /// <summary>
        /// Attempt to schedule a new database build given a build request, waiting for the result.
        /// </summary>
        void ScheduleBuildSynchronously(
            Subdomain subdomain,
            BuildRequest buildRequest,
            BuildRequestOptions buildRequestOptions,
            DateTimeOffset enqueueAt
        );
    }
}
