/*
 * Spreads a batch of builds over time: builds with shorter previous durations go first, and each
 * later build is pushed back by its position times its own stagger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class BuildDeferralCalculator : IBuildDeferralCalculator
    {
        public IEnumerable<DatabaseBuildDeferral> GetDeferrals(DateTimeOffset fromTime, IEnumerable<DatabaseBuildDetail> buildDetails)
        {
            // Builds with no recorded duration sort as TimeSpan.MaxValue, so they come last. E.g.
            // durations 2m, none, 5m with a 10m stagger enqueue the 2m build at fromTime, the 5m
            // build at +10m and the unknown one at +20m.
            var orderedBuildDetails = buildDetails.OrderBy(detail => detail.LastBuildDuration.GetValueOrDefault(TimeSpan.MaxValue));
            foreach (var (detail, index) in orderedBuildDetails.Select((item, index) => (item, index)))
            {
                // Each detail's own StaggerBy is used, so a detail with zero stagger is enqueued
                // at fromTime whatever its position.
                var deferBuildBy = TimeSpan.FromTicks(index * detail.StaggerBy.Ticks);
                yield return new DatabaseBuildDeferral
                {
                    DatabaseId = detail.DatabaseId,
                    EnqueueAt = fromTime + deferBuildBy,
                    Subdomain = detail.Subdomain,
                };
            }
        }
    }
}
