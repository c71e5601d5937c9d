/*
 * Input to the deferral calculation for one database; an unset LastBuildDuration sorts last, and a
 * zero StaggerBy adds no delay.
 */
using CSharpFunctionalExtensions;
using System;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class DatabaseBuildDetail
    {
        public int DatabaseId { get; set; }
        public Maybe<TimeSpan> LastBuildDuration { get; set; } = Maybe<TimeSpan>.None;
        public TimeSpan StaggerBy { get; set; } = TimeSpan.Zero;
        public string Subdomain { get; set; }
    }
}
