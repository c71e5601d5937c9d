/*
 * Declares the same enqueue-strategy contract as IEnqueueStrategy.cs: apply a build request for a
 * subdomain, either now or at a given time.
 */
using Dorlavex.Hubs;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Models.Notifications;
using System;

namespace Dorlavex.Models.Hangfire.DatabaseBuild
{
    public interface IEnqueueStrategy
    {
        void Apply(Subdomain subdomain, BuildRequest buildRequest, DateTimeOffset? scheduleFor = null);
    }
}
