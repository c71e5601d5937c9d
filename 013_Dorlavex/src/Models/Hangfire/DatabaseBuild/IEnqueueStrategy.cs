/*
 * Contract for handing a build request to the job system; a null scheduleFor means build now
 * rather than later.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.DatabaseBuild;
using System;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    public interface IEnqueueStrategy
    {
        void Apply(
            Subdomain subdomain,
            BuildRequest buildRequest,
            DateTimeOffset? scheduleFor = null
        );
    }
}
