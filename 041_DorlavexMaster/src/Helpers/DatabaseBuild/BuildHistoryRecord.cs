/*
 * Turns one EFLogBuild row into a read-only record. The constructor rejects null and copies the
 * ID, size and times. It maps the status string to a success flag and nullable second counts to
 * optional durations. It resolves the request type description and the views strategy name to
 * typed values, using None when nothing matches.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;
using Shared.FunctionalExtensions;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildHistoryRecord
    {
        /// <exception cref="ArgumentNullException"></exception>
        public BuildHistoryRecord(EFLogBuild buildLogEntry)
        {
            if (buildLogEntry == null)
            {
                throw new ArgumentNullException(nameof(buildLogEntry));
            }

            ID = buildLogEntry.ID;
            // Compares against the enum names as exact, case-sensitive strings; any other status,
            // including null, counts as not succeeded.
            HasSucceeded = buildLogEntry.Status == LogBuildStatus.Success.ToString() || buildLogEntry.Status == LogBuildStatus.Verified.ToString();

            // A null seconds value becomes None; otherwise, for example, 90 becomes 00:01:30.
            DimensionLoadTime = buildLogEntry.DimensionLoadTimeSeconds
                .ToMaybe()
                .Map(time => TimeSpan.FromSeconds(time));

            StreamLoadTime = buildLogEntry.StreamLoadTimeSeconds
                .ToMaybe()
                .Map(time => TimeSpan.FromSeconds(time));

            StartDateTimeUtc = buildLogEntry.StartTime.ToDateTimeOffsetUtc();

            EndDateTimeUtc = buildLogEntry.EndTime.ToDateTimeOffsetUtc();

            SizeInMegabytes = buildLogEntry.Size;

            RequestType = GetBuildRequestType(buildLogEntry.BuildRequestType);

            ViewsStrategy = BuildViewsStrategy.Create(buildLogEntry.BuildViewsStrategy);
        }

        public int ID { get; }

        /// <summary>
        /// Did the build succeed + pass verification?
        /// </summary>
        public bool HasSucceeded { get; }

        public Maybe<TimeSpan> DimensionLoadTime { get; }

        public Maybe<TimeSpan> StreamLoadTime { get; }

        public DateTimeOffset StartDateTimeUtc { get; }

        public DateTimeOffset EndDateTimeUtc { get; }

        /// <summary>
        /// Negative when the end time is earlier than the start time. Example: a start at 10:00 and
        /// an end at 10:45 give 45 minutes.
        /// </summary>
        public TimeSpan Duration => EndDateTimeUtc - StartDateTimeUtc;

        public decimal? SizeInMegabytes { get; }

        public Maybe<DatabaseBuildRequestType> RequestType { get; }

        /// <summary>
        /// Checks the description of each of four request types in turn. Any other text, including
        /// null, gives None, so a new request type needs its own branch here.
        /// </summary>
        private Maybe<DatabaseBuildRequestType> GetBuildRequestType(string buildRequestTypeDescription)
        {
            if (buildRequestTypeDescription == DatabaseBuildRequestType.ON_DEMAND.GetDescription())
            {
                return DatabaseBuildRequestType.ON_DEMAND;
            }
            if (buildRequestTypeDescription == DatabaseBuildRequestType.SCHEDULED_BY_TIME.GetDescription())
            {
                return DatabaseBuildRequestType.SCHEDULED_BY_TIME;
            }
            if (buildRequestTypeDescription == DatabaseBuildRequestType.SCHEDULED_BY_REBATES.GetDescription())
            {
                return DatabaseBuildRequestType.SCHEDULED_BY_REBATES;
            }
            if (buildRequestTypeDescription == DatabaseBuildRequestType.SCHEDULED_BY_SYNC.GetDescription())
            {
                return DatabaseBuildRequestType.SCHEDULED_BY_SYNC;
            }

            return Maybe<DatabaseBuildRequestType>.None;
        }

        public Maybe<BuildViewsStrategy> ViewsStrategy { get; }

        /// <summary>
        /// Shifts the start time into the comparison's offset before taking the start of the day.
        /// Example: a start at 23:30 UTC compared with a +02:00 timestamp becomes 01:30 on the next
        /// day, so it matches that next day.
        /// </summary>
        public bool IsInSameDayAs(DateTimeOffset comparisonTimestamp)
            => StartDateTimeUtc.ToOffset(comparisonTimestamp.Offset).StartOfDay() == comparisonTimestamp.StartOfDay();
    }
}
