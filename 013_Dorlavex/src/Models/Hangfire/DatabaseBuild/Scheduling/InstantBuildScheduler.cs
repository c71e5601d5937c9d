/*
 * Schedules builds without deferral. Each organisation gets a Hangfire background job that calls
 * Database.Enqueue with its subdomain, and explicit requests go straight to the enqueue strategy
 * under the app context's subdomain.
 */
using System;
using System.Collections.Generic;
using Hangfire;
using static Dorlavex.Hangfire.JobHelper;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Models.Hangfire.Context;
using Shared.Web.Infrastructure;
using IAppContextProvider = Dorlavex.Models.Hangfire.Context.IAppContextProvider;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class InstantBuildScheduler : IBuildScheduler
    {
        public InstantBuildScheduler(IEnqueueStrategy enqueueStrategy,
                                     Lazy<IBackgroundJobClient> lazyBackgroundJobClient)
        {
            EnqueueStrategy = enqueueStrategy;
            LazyBackgroundJobClient = lazyBackgroundJobClient;
        }

        private IEnqueueStrategy EnqueueStrategy { get; }
        private Lazy<IBackgroundJobClient> LazyBackgroundJobClient { get; }

        public void Schedule(IEnumerable<HangfireOrganisation> organisations)
        {
            foreach (var org in organisations)
            {
                // The background job client is resolved lazily on first use, so an empty
                // organisation list never creates it. Hangfire records the subdomain as the job
                // argument at enqueue time.
                LazyBackgroundJobClient.Value.Enqueue<Dorlavex.Hangfire.Database>(db => db.Enqueue(org.Subdomain));
            }
        }

        public void Schedule(IEnumerable<BuildRequest> buildRequests, IAppContext appContext)
        {
            foreach (var buildRequest in buildRequests)
            {
                // No enqueue time is passed here, unlike in the deferring scheduler.
                EnqueueStrategy.Apply(appContext.Subdomain, buildRequest);
            }
        }
    }
}
