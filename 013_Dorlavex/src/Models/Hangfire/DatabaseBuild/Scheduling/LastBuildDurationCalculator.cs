/*
 * Reports a database's last build duration as the duration of its latest successful build record.
 * It returns None when the repository's history has no successful build.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class LastBuildDurationCalculator : IBuildDurationCalculator
    {
        private readonly IBuildHistoryRepository _buildHistoryRepository;

        public LastBuildDurationCalculator(IBuildHistoryRepository buildHistoryRepository)
        {
            #region Validation

            if (buildHistoryRepository == null) throw new ArgumentNullException(nameof(buildHistoryRepository));

            #endregion Validation

            _buildHistoryRepository = buildHistoryRepository;
        }

        public Maybe<TimeSpan> GetBuildDuration(int databaseID)
        {
            // Map leaves None untouched, so a missing record never reaches the lambda.
            return _buildHistoryRepository.GetBuildHistory(databaseID).LatestSuccessful.Map(record => record.Duration);
        }
    }
}
