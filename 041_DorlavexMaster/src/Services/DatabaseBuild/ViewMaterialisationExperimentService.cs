/*
 * Runs a periodic experiment that switches a database build to the alternative view-building
 * strategy and later decides which strategy to keep. Each database falls into one of 28 buckets by
 * hashing its organisation and database IDs. Its experiment day comes when the day count since a
 * fixed epoch falls in the same bucket, which happens once every 28 days. On that day, only the
 * first scheduled build switches. ChooseWinningStrategy then compares that build's dimension plus
 * stream load time with successful builds from 7, 14 and 21 days earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Shared.Time;

namespace Dorlavex.Master.Services.DatabaseBuild
{
    public class ViewMaterialisationExperimentService
    {
        private static int NUMBER_OF_BUCKETS = 28;
        private static int[] COMPARISON_DAYS = {-7, -14, -21};

        /// <summary>
        /// Returns currentStrategy unchanged unless it is both the experiment day and the first
        /// scheduled build of that day.
        /// </summary>
        public BuildViewsStrategy DecideBuildViewStrategy(Guid organisationID, int databaseID, IClock clock, IBuildHistory buildHistory, 
            BuildViewsStrategy currentStrategy, DatabaseBuildRequestType requestType)
        {
            if (!IsExperimentDay(organisationID, databaseID, clock) || !IsFirstAutomatedBuildOfTheDay(buildHistory, clock, requestType))
            {
                return currentStrategy;
            }

            return currentStrategy.GetAlternative();
        }
        
        private bool IsExperimentDay(Guid organisationID, int databaseID, IClock clock)
        {
            // The key has the form "organisationID-databaseID". The absolute value of the hash
            // modulo 28 gives a bucket from 0 to 27.
            var databaseBucket = Math.Abs(GetDatabaseHash($"{organisationID}-{databaseID}")) % NUMBER_OF_BUCKETS;
            
            var visibilityEpoch = new DateTimeOffset(2000, 12, 31, 0, 0, 0, clock.LocalNow.Offset);
            // The epoch uses the clock's current offset, so days roll over at local midnight.
            // Floor counts whole days only.
            var daysSinceVisibilityEpoch = (int)Math.Floor(clock.LocalNow.Subtract(visibilityEpoch).TotalDays);
            
            // Two dates 28 days apart land in the same bucket, so each database repeats its
            // experiment every 28 days.
            var daysBucket = daysSinceVisibilityEpoch % NUMBER_OF_BUCKETS;
            
            return databaseBucket == daysBucket;
        }
        
        private int GetDatabaseHash(string databaseKey)
        {
            var result = 17;
            
            for (int i = 0; i < databaseKey.Length; i++)
            {
                // A 17/31 polynomial hash over the characters that wraps on int overflow in the
                // default unchecked context.
                result = result * 31 + databaseKey[i].GetHashCode();
            }
            
            return result;
        }
        
        private bool IsFirstAutomatedBuildOfTheDay(IBuildHistory buildHistory, IClock clock, DatabaseBuildRequestType requestType)
        {
            // Requests that are not scheduled never trigger the switch.
            if (!requestType.IsScheduled())
            {
                return false;
            }
            
            // Any scheduled build already recorded today blocks the switch. Builds with no request
            // type count as scheduled.
            return !buildHistory.BuildsForDay(clock.LocalNow).Any(build => build.RequestType.GetValueOrDefault(DatabaseBuildRequestType.SCHEDULED_BY_TIME).IsScheduled());
        }
        
        public BuildViewsStrategy ChooseWinningStrategy(BuildViewsStrategy experimentalStrategy, 
        DatabaseBuildTimings timings, IBuildHistory buildHistory)
        {
            // With no successful build to compare against, the experimental strategy is kept.
            if (buildHistory.LatestSuccessful.HasNoValue)
            {
                return experimentalStrategy;
            }
            
            if (timings.StartTime.HasNoValue || timings.DimensionLoadTime.HasNoValue || timings.StreamLoadTime.HasNoValue)
            {
                return experimentalStrategy.GetAlternative(); //If we don't have data, the other build should be faster
            }

            // For a start on day D, this looks up the closest successful build to D-7, D-14 and
            // D-21. Choose drops days with no match, and only logs that carry both load times are
            // kept.
            var historicalDurations = COMPARISON_DAYS.Select(day =>
                    buildHistory.FindClosestSuccessful(timings.StartTime.GetValueOrThrow().AddDays(day)))
                .Choose() //Find first build on each comparison day before or equal to today
                .Where(log => log.DimensionLoadTime.HasValue && log.StreamLoadTime.HasValue)
                .ToList();

            if (!historicalDurations.Any())
            {
                return experimentalStrategy; //We don't have good data, so don't switch back to an older strategy
            }

            var averageDurationInSeconds =
                historicalDurations.Average(log => (log.DimensionLoadTime.GetValueOrThrow() + log.StreamLoadTime.GetValueOrThrow())
                    .TotalSeconds);
            var todaysDurationInSeconds =
                (timings.DimensionLoadTime.GetValueOrThrow() + timings.StreamLoadTime.GetValueOrThrow()).TotalSeconds;

            // Example: today takes 300s and history averages (320+340)/2 = 330s, so the
            // experimental strategy is kept. A tie switches back.
            if (todaysDurationInSeconds < averageDurationInSeconds)
            {
                return experimentalStrategy; //We're doing better than our historical builds, so stick with whatever we did today
            }
            
            return experimentalStrategy.GetAlternative(); //We're doing worse than our historical builds, so should switch back to old strategy
        }
    }
}
