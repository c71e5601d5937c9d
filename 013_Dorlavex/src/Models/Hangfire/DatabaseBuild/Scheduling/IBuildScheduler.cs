/*
 * Schedules builds either across Hangfire organisations or for explicit build requests under one
 * app context; neither overload returns anything.
 */
using Dorlavex.Hangfire;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Shared.Web.Infrastructure;
using System.Collections.Generic;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildScheduler
    {
        void Schedule(IEnumerable<JobHelper.HangfireOrganisation> organisations);

        void Schedule(IEnumerable<BuildRequest> buildRequests, IAppContext appContext);
    }
}
