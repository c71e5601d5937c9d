/*
 * Decides whether a database may build now, based on the build schedule in its JSON. No schedule
 * means no build. SleepOnWeekends blocks Saturday and Sunday. A missing sleep bound allows the
 * build. Otherwise the current time of day must lie strictly outside the sleep window. The day and
 * time come from the schedule's own time zone, read through an injected date-time provider or the
 * standard singleton.
 */
using System;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    internal class IsDatabaseBuildOutsideOfSleepTime
    {
        public IsDatabaseBuildOutsideOfSleepTime()
        {
            // The parameterless constructor uses the shared standard provider. The other
            // constructor lets a caller supply its own clock.
            DateTimeProvider = StandardDateTimeProvider.INSTANCE;
        }
        
        public IsDatabaseBuildOutsideOfSleepTime(IDateTimeProvider dateTimeProvider)
        {
            DateTimeProvider = dateTimeProvider;
        }

        private IDateTimeProvider DateTimeProvider { get; }

        public bool DatabaseCanBeBuilt(EFDatabase database)
        {
            var buildScheduleJsonString = database.BuildScheduleJSON;
            var buildSchedule = BuildSchedule.FromJson(buildScheduleJsonString);

            if (buildSchedule == null)
            {
                return false;
            }

            var sleepFrom = buildSchedule.SleepFrom;
            var sleepTo = buildSchedule.SleepTo;

            // Both the weekday and the time of day are taken in the schedule's time zone, so the
            // weekend check uses local days.
            var currentDateTime = GetCurrentDateTimeBasedOffTimezone(buildSchedule.Timezone);
            var currentTime = currentDateTime.TimeOfDay;
            var today = currentDateTime.DayOfWeek;

            if (CannotBuildOnWeekend(buildSchedule, today))
            {
                return false;
            }

            if (sleepFrom.HasValue == false || sleepTo.HasValue == false)
            {
                return true;
            }

            // Both bounds are set at this point.
            if (IsOutsideSleepTime(currentTime, sleepFrom.Value, sleepTo.Value))
            {
                return true;
            }

            return false;
        }

        private static bool CannotBuildOnWeekend(BuildSchedule schedule, DayOfWeek today)
        {
            return schedule.SleepOnWeekends && (today == DayOfWeek.Saturday || today == DayOfWeek.Sunday);
        }

        private static bool IsOutsideSleepTime(TimeSpan currentTime, TimeSpan sleepFrom, TimeSpan sleepTo)
        {
            // A time equal to either bound counts as asleep.
            if (currentTime == sleepFrom) return false;
            if (currentTime == sleepTo) return false;

            // In a window that crosses midnight, such as 22:00 to 06:00, building is allowed only
            // strictly between 06:00 and 22:00. At 23:00 this returns false, and at 12:00 it
            // returns true.
            if (sleepFrom > sleepTo) // Database Should be asleep very early or late in the day
            {
                return currentTime < sleepFrom && currentTime > sleepTo;
            }

            // In a window within one day, such as 01:00 to 05:00, 03:00 returns false and 07:00
            // returns true.
            return currentTime < sleepFrom || currentTime > sleepTo;
        }

        private DateTime GetCurrentDateTimeBasedOffTimezone(string timezone)
        {
            var tz = Utilities.GetTimezoneInfo(timezone);
            var now = DateTimeProvider.GetDateTimeNowAtTimezone(tz);

            return now;
        }
    }
}
