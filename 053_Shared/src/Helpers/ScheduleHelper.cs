using System;
using Shared.DateTimeProvider;
using Shared.Models;

namespace Shared.Helpers
{
    /// <summary>
    /// Works out when a schedule runs next. Times are read in the schedule's Timezone (UTC when
    /// blank or unknown) and returned in UTC.
    /// </summary>
    public class ScheduleHelper : IScheduleHelper
    {
        public ScheduleHelper(IDateTimeProvider dateTimeProvider)
        {
            DateTimeProvider = dateTimeProvider;
        }

        private IDateTimeProvider DateTimeProvider { get; }

        /// <summary>
        /// Hourly: the next time the clock reaches Time's minutes. Daily: today at Time, or
        /// tomorrow once that has passed. Monthly: DayOfMonth (default 1) at Time, clamped to the
        /// month's length, this month if still ahead, else next month. A weekday name ("Monday"):
        /// that day at Time, a week on once this week's slot has passed. A missing Time is
        /// midnight. Any other frequency (the on-sync ones have no time of their own) throws
        /// NotSupportedException.
        /// </summary>
        public DateTime CalculateNextRun(Schedule schedule)
        {
            var timezone = Utilities.GetTimezoneInfo(schedule.Timezone);
            var now = DateTimeProvider.GetDateTimeNowAtTimezone(timezone);
            var time = schedule.Time ?? TimeSpan.Zero;
            var todayAtTime = now.Date.Add(time);

            DateTime next;
            switch (schedule.Frequency)
            {
                case "Hourly":
                    next = now.Date.AddHours(now.Hour).AddMinutes(time.Minutes);
                    if (next <= now) next = next.AddHours(1);
                    break;
                case "Daily":
                    next = todayAtTime > now ? todayAtTime : todayAtTime.AddDays(1);
                    break;
                case "Monthly":
                    var dayOfMonth = schedule.DayOfMonth ?? 1;
                    next = DayInMonth(now.Year, now.Month, dayOfMonth).Add(time);
                    if (next <= now)
                    {
                        var nextMonth = new DateTime(now.Year, now.Month, 1).AddMonths(1);
                        next = DayInMonth(nextMonth.Year, nextMonth.Month, dayOfMonth).Add(time);
                    }
                    break;
                default:
                    if (!Enum.TryParse(schedule.Frequency, false, out DayOfWeek dayOfWeek) || !Enum.IsDefined(typeof(DayOfWeek), dayOfWeek))
                    {
                        throw new NotSupportedException($"A next run cannot be calculated for the frequency '{schedule.Frequency}'.");
                    }

                    next = todayAtTime.AddDays(((int)dayOfWeek - (int)now.DayOfWeek + 7) % 7);
                    if (next <= now) next = next.AddDays(7);
                    break;
            }

            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(next, DateTimeKind.Unspecified), timezone);
        }

        private static DateTime DayInMonth(int year, int month, int dayOfMonth)
        {
            return new DateTime(year, month, Math.Max(1, Math.Min(dayOfMonth, DateTime.DaysInMonth(year, month))));
        }
    }
}
