/*
 * Turns a UTC end moment into local time, either in the user's zone or in an override zone, and
 * may move it back to the end of the previous day. When a day-end offset is given and the local
 * time of day is earlier than that offset, the moment becomes 23:59:59 of the day before. For
 * example, 03:00 local with a 06:00 offset gives 23:59:59 of the previous day, while 07:00 stays
 * unchanged.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.ETL.Time;
using Dorlavex.SharedModels;

namespace Dorlavex.Sync.Processing.Item
{
    /// <summary>
    /// Responsible for calculating the moment of a snapshot.
    /// </summary>
    public class SnapshotMomentCalculator : ISnapshotMomentCalculator
    {
        public SnapshotMomentCalculator(IAppUser user)
        {
            User = user;
        }

        private IAppUser User { get; }

        /// <summary>
        /// Uses the time zone of the injected user.
        /// </summary>
        public DateTime CalculateMoment(DateTime endMomentUtc, TimeSpan? snapShotDayEnd)
        {
            return CalculateMomentWithTimeZone(endMomentUtc, snapShotDayEnd, User.TimeZoneInfo);
        }

        /// <summary>
        /// Uses the supplied zone instead of the user's; an empty Maybe means no day-end
        /// adjustment.
        /// </summary>
        public DateTime CalculateMoment(DateTime endMomentUtc, Maybe<SnapshotDayEnd> snapShotDayEnd, IanaTimeZoneInfo overrideTz)
        {
            return CalculateMomentWithTimeZone(endMomentUtc, snapShotDayEnd, overrideTz);
        }

        /// <summary>
        /// Public and static so callers can pass any TimeZoneInfo without an instance.
        /// </summary>
        public static DateTime CalculateMomentWithTimeZone(DateTime endMomentUtc, TimeSpan? snapShotDayEndOffset,
            TimeZoneInfo timeZoneInfo)
        {
            var endMomentInUsersTimeZone = TimeZoneInfo.ConvertTimeFromUtc(endMomentUtc, timeZoneInfo);
            return ApplyDayEndOffsetIfApplicable(endMomentInUsersTimeZone, snapShotDayEndOffset);
        }

        private static DateTime CalculateMomentWithTimeZone(DateTime endMomentUtc, Maybe<SnapshotDayEnd> snapShotDayEndOffset,
            IanaTimeZoneInfo timeZoneInfo)
        {
            var endMomentInUsersTimeZone = timeZoneInfo.ConvertTimeFromUtc(endMomentUtc);
            // An empty Maybe maps to null, which ApplyDayEndOffsetIfApplicable treats as no
            // adjustment.
            return ApplyDayEndOffsetIfApplicable(endMomentInUsersTimeZone, snapShotDayEndOffset.Match(e => e.Value, () => (TimeSpan?) null));
        }

        private static DateTime ApplyDayEndOffsetIfApplicable(DateTime dateTime, TimeSpan? snapShotDayEndOffset)
        {
            if (snapShotDayEndOffset.HasValue)
            {
                var userTimeOfDay = dateTime.TimeOfDay;
                // The comparison is strict, so a time exactly at the offset is not moved back.
                if (userTimeOfDay < snapShotDayEndOffset)
                    return dateTime.Date.Subtract(TimeSpan.FromSeconds(1));
            }

            return dateTime;
        }
    }
}
