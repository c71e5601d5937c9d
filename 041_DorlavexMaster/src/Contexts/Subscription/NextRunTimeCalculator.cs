/*
 * Works out the next time a subscription schedule should run, in UTC. Schedules tied to database
 * builds get null. Otherwise the current time is read in the given zone, or in UTC, and a run time
 * is chosen by frequency: daily, monthly, or a weekday name. The run always falls on the whole
 * hour of the schedule's time, and the result is converted to UTC.
 */
using System;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Subscription
{
    public class NextRunTimeCalculator
    {
        public NextRunTimeCalculator()
        {
            DateTimeProvider = StandardDateTimeProvider.INSTANCE;
        }

        public NextRunTimeCalculator(IDateTimeProvider dateTimeProvider)
        {
            DateTimeProvider = dateTimeProvider;
        }

        private IDateTimeProvider DateTimeProvider { get; }

        [Obsolete("[DEPRECATED] If possible please use Shared.ScheduleHelper.CalculateNextRun()")]
        public DateTime? Calculate(SubscribeSchedule subscribeSchedule, TimeZoneInfo timezone = null)
        {
            var frequency = subscribeSchedule.Frequency;

            if (frequency == "OnScheduledDatabaseBuild")
            {
                return null;
            }

            // Time must be set for every frequency except OnScheduledDatabaseBuild, or this
            // throws; only its Hours are used below, so minutes are dropped.
            var time = subscribeSchedule.Time!.Value;
            var now = DateTimeProvider.GetDateTimeNowAtTimezone(timezone);
            var timeOnDayNow = now.Date.AddHours(time.Hours);

            DateTime? timeToRun = null;

            if (frequency == "Daily")
            {
                // Example with hour 10: at 09:30 the run is 10:00 today; at exactly 10:00 it is
                // also today; at 10:30 it is 10:00 tomorrow.
                timeToRun = now <= timeOnDayNow ? timeOnDayNow : timeOnDayNow.AddDays(1);
            }
            else if (frequency == "Monthly")
            {
                var dayOfMonth = subscribeSchedule.DayOfMonth ?? 1;
                var maxDaysInCurrentMonth = DateTime.DaysInMonth(now.Year, now.Month);

                // True unless today is the month's last day and the hour has already come.
                // Example: on 30 April at 14:00 with day 31 and hour 16, the run is clamped to 30
                // April 16:00; at 17:00 it moves to 31 May.
                var atEndOfMonthAndTimeHasPassed = maxDaysInCurrentMonth != now.Day || time.Hours > now.Hour;
                // The scheduled day is today and its hour is still ahead; when the hour equals the
                // current hour this is false and the run moves to next month.
                var notTheEndOfMonth = dayOfMonth == now.Day && time.Hours > now.Hour;

                if (dayOfMonth > now.Day && atEndOfMonthAndTimeHasPassed)
                {
                    timeToRun = new DateTime(now.Year, now.Month, Math.Min(maxDaysInCurrentMonth, dayOfMonth), time.Hours, 0, 0);
                }
                else if (notTheEndOfMonth)
                {
                    timeToRun = timeOnDayNow;
                }
                else
                {
                    // Next month's day is clamped too: day 31 asked in January gives 28 or 29
                    // February.
                    var nextMonth = now.Date.AddMonths(1);
                    var maxDays = DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month);

                    timeToRun = new DateTime(nextMonth.Year, nextMonth.Month, Math.Min(maxDays, dayOfMonth), time.Hours, 0, 0);
                }
            }
            else
            {
                // Days until the named weekday, 0 to 6; Frequency must be an exact DayOfWeek name
                // or Enum.Parse throws. Example: Monday seen from a Friday gives (1 - 5 + 7) % 7 =
                // 3.
                var diff = ((int)(DayOfWeek)Enum.Parse(typeof(DayOfWeek), frequency) - (int)timeOnDayNow.DayOfWeek + 7) % 7;
                // Only a diff of 0 can pass this test: today is the weekday but its hour has gone,
                // so the run is a week away.
                if (now > timeOnDayNow.AddDays(diff))
                {
                    diff = 7;
                }

                timeToRun = timeOnDayNow.AddDays(diff);
            }

            // Without a zone, "now" above is UTC (GetDateTimeNowAtTimezone), so the run time is too.
            return TimeZoneInfo.ConvertTimeToUtc(timeToRun.Value, timezone ?? TimeZoneInfo.Utc);
        }
    }
}
