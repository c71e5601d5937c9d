/*
 * Feeds a fixed start time and build details to BuildDeferralCalculator, then checks the order and
 * enqueue time of each deferral it returns.
 */
using System;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// How the databases job spaces out the builds it enqueues.
    /// </summary>
    public class BuildSchedulingTests
    {
        private static readonly DateTimeOffset From = new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Every detail shares one subdomain. A null lastMinutes becomes Maybe.None, meaning the
        /// last build duration is unknown.
        /// </summary>
        private static DatabaseBuildDetail Detail(int id, int? lastMinutes, int staggerMinutes) => new DatabaseBuildDetail
        {
            DatabaseId = id,
            Subdomain = "acme",
            StaggerBy = TimeSpan.FromMinutes(staggerMinutes),
            LastBuildDuration = lastMinutes.HasValue ? Maybe<TimeSpan>.From(TimeSpan.FromMinutes(lastMinutes.Value)) : Maybe<TimeSpan>.None,
        };

        [Fact]
        public void Shortest_builds_go_first_unknown_durations_last_each_a_stagger_apart()
        {
            var deferrals = new BuildDeferralCalculator()
                .GetDeferrals(From, new[] { Detail(1, 5, 10), Detail(2, null, 10), Detail(3, 2, 10) })
                .ToList();

            // Last builds of 2, 5 and unknown minutes put the databases in the order 3, 1, 2. A
            // 10-minute stagger then places them 0, 10 and 20 minutes after the start.
            Assert.Equal(new[] { 3, 1, 2 }, deferrals.Select(d => d.DatabaseId));
            Assert.Equal(new[] { From, From.AddMinutes(10), From.AddMinutes(20) }, deferrals.Select(d => d.EnqueueAt));
            Assert.All(deferrals, d => Assert.Equal("acme", d.Subdomain));
        }

        [Fact]
        public void Without_a_stagger_every_build_is_enqueued_at_once()
        {
            var deferrals = new BuildDeferralCalculator().GetDeferrals(From, new[] { Detail(1, 5, 0), Detail(2, 1, 0) });

            // A zero stagger gives every deferral the start time, whatever the durations.
            Assert.All(deferrals, d => Assert.Equal(From, d.EnqueueAt));
        }
    }
}
