/*
 * Builds per-database usage summaries for a time period. It combines each database's period build
 * totals from the build history repository with the duration and size of that database's latest
 * successful build. Results are yielded lazily, so the repository is queried only when the
 * sequence is enumerated. Each summarised database costs one further history lookup.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild;
using System;
using System.Collections.Generic;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.Helpers.DatabaseUsage
{
    public class DatabaseUsageSummaryCalculator : IDatabaseUsageSummaryCalculator
    {
        public DatabaseUsageSummaryCalculator(IBuildHistoryRepository buildHistoryRepository)
        {
            this.BuildHistoryRepository = buildHistoryRepository ?? throw new ArgumentNullException(nameof(buildHistoryRepository));
        }

        private IBuildHistoryRepository BuildHistoryRepository { get; }

        public IEnumerable<DatabaseUsageSummary> GetUsageSummariesForPeriod(IEnumerable<int> databaseIds, TimePeriod timePeriod)
        {
            var buildSummaries = this.BuildHistoryRepository.GetBuildSummaries(databaseIds);

            foreach (var buildSummary in buildSummaries.GetSummariesForPeriod(timePeriod))
            {
                var historyTable = this.BuildHistoryRepository.GetBuildHistory(buildSummary.DatabaseId);

                var latest = historyTable.LatestSuccessful;

                // With no latest successful build, both duration and size fall back to zero. A
                // successful build with no recorded size also reports 0 MB.
                yield return new DatabaseUsageSummary
                {
                    DatabaseId = buildSummary.DatabaseId,
                    NumberBuildsForPeriod = buildSummary.NumberBuildsForPeriod,
                    LastSuccessfulBuildDuration = latest.Map(log => log.Duration).GetValueOrDefault(TimeSpan.Zero),
                    TotalBuildTimeForPeriod = buildSummary.TotalBuildTimeForPeriod,
                    SizeInMegabytes = latest.Map(log => log.SizeInMegabytes.GetValueOrDefault()).GetValueOrDefault(decimal.Zero)
                };
            }
        }
    }
}
