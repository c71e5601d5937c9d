/*
 * Tests ScheduleHelper.CalculateNextRun against a FixedClock, so "now" never moves between the
 * steps of a calculation. The helper works out the next slot for the frequency in the schedule's
 * timezone and returns it in UTC, as the Paris case shows. An OnSync schedule has no time slot and
 * throws NotSupportedException.
 */
using System;
using Shared.DateTimeProvider;
using Shared.Helpers;
using Shared.Models;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ScheduleHelperTests
    {
        private class FixedClock : IDateTimeProvider
        {
            private readonly DateTime utcNow;
            public FixedClock(DateTime utcNow) { this.utcNow = utcNow; }
            public DateTime GetDateTimeUtcNow() => utcNow;
            public DateTimeOffset GetDateTimeOffsetUtcNow() => new DateTimeOffset(utcNow);
            /// <summary>
            /// A null zone falls back to UTC, so the conversion never receives null.
            /// </summary>
            public DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone) => TimeZoneInfo.ConvertTimeFromUtc(utcNow, timeZone ?? TimeZoneInfo.Utc);
            public long GetUnixTimeMilliseconds() => new DateTimeOffset(utcNow).ToUnixTimeMilliseconds();
        }

        // Now is Wednesday 2025-01-29 10:30 UTC.
        [Theory]
        [InlineData("Daily", "11:00", null, "2025-01-29 11:00")]
        [InlineData("Daily", "09:00", null, "2025-01-30 09:00")]
        [InlineData("Hourly", "00:15", null, "2025-01-29 11:15")]
        [InlineData("Monthly", "09:00", 31, "2025-01-31 09:00")]
        [InlineData("Monthly", "09:00", 29, "2025-02-28 09:00")]
        [InlineData("Wednesday", "09:00", null, "2025-02-05 09:00")]
        [InlineData("Friday", "09:00", null, "2025-01-31 09:00")]
        public void Next_run_is_the_first_slot_after_now(string frequency, string time, int? dayOfMonth, string expected)
        {
            // Traced from Wednesday 10:30. A daily 11:00 slot is still ahead today, while a daily
            // 09:00 slot has passed and moves to tomorrow. Hourly at minute 15 gives 11:15.
            // Monthly on day 31 is later this 31-day month. Day 29 has passed, and the next month
            // has only 28 days, so it clamps to that month's last day. Wednesday 09:00 has passed,
            // so it is a week later, and Friday is two days ahead.
            var helper = new ScheduleHelper(new FixedClock(new DateTime(2025, 1, 29, 10, 30, 0, DateTimeKind.Utc)));
            var next = helper.CalculateNextRun(new Schedule { Frequency = frequency, Time = TimeSpan.Parse(time), DayOfMonth = dayOfMonth, Timezone = "UTC" });
            // DateTime.Parse gives an unspecified Kind, and DateTime equality compares only ticks,
            // so it still matches a UTC result.
            Assert.Equal(DateTime.Parse(expected), next);
        }

        [Fact]
        public void Next_run_is_read_in_the_schedule_timezone_and_given_in_utc()
        {
            // 10:30 UTC is 11:30 in Paris (winter), so a 12:00 Paris run is 11:00 UTC.
            var helper = new ScheduleHelper(new FixedClock(new DateTime(2025, 1, 29, 10, 30, 0, DateTimeKind.Utc)));
            var next = helper.CalculateNextRun(new Schedule { Frequency = "Daily", Time = new TimeSpan(12, 0, 0), Timezone = "Europe/Paris" });
            Assert.Equal(new DateTime(2025, 1, 29, 11, 0, 0), next);
        }

        [Fact]
        public void On_sync_schedules_have_no_next_run()
        {
            // The clock's value does not matter here, because only the exception is checked.
            var helper = new ScheduleHelper(new FixedClock(DateTime.UtcNow));
            Assert.Throws<NotSupportedException>(() => helper.CalculateNextRun(new Schedule { Frequency = "OnSync" }));
        }
    }
}
