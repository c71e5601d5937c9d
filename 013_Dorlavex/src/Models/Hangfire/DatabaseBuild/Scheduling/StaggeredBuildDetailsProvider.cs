/*
 * Produces build details for database IDs, all tagged with one subdomain and one stagger delay.
 * The last build duration is looked up only when staggering is in effect.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    internal class StaggeredBuildDetailsProvider : IBuildDetailsProvider
    {
        public StaggeredBuildDetailsProvider(
            IBuildDurationCalculator buildDurationCalculator,
            TimeSpan buildStaggerDelay,
            string subdomain)
        {
            BuildDurationCalculator = buildDurationCalculator;
            BuildStaggerDelay = buildStaggerDelay;
            Subdomain = subdomain;
        }

        public string Subdomain { get; }

        private IBuildDurationCalculator BuildDurationCalculator { get; }
        private TimeSpan BuildStaggerDelay { get; }

        public IEnumerable<DatabaseBuildDetail> GetBuildDetails(IEnumerable<int> databaseIDs)
        {
            // This is an iterator method: nothing runs until the caller enumerates, and each
            // enumeration calls the duration calculator again for every ID.
            foreach (var databaseId in databaseIDs)
            {
                // With a zero or negative stagger delay, the calculator is skipped and
                // LastBuildDuration is None.
                yield return new DatabaseBuildDetail
                {
                    DatabaseId = databaseId,
                    Subdomain = Subdomain,
                    StaggerBy = BuildStaggerDelay,
                    LastBuildDuration = BuildStaggerDelay > TimeSpan.Zero ?
                        BuildDurationCalculator.GetBuildDuration(databaseId) :
                        Maybe<TimeSpan>.None
                };
            }
        }
    }
}
