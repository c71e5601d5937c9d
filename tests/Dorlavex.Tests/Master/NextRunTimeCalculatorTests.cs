using System;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The next run time for a subscription schedule, reckoned from a fixed UTC clock.
    /// </summary>
    public class NextRunTimeCalculatorTests
    {
        private class FixedClock : IDateTimeProvider
        {
            private readonly DateTime utcNow;
            public FixedClock(DateTime utcNow) { this.utcNow = utcNow; }
            public DateTime GetDateTimeUtcNow() => utcNow;
            public DateTimeOffset GetDateTimeOffsetUtcNow() => new DateTimeOffset(utcNow);
            public DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone) => DateTimeProviderExtensions.AtTimezone(utcNow, timeZone);
            public long GetUnixTimeMilliseconds() => new DateTimeOffset(utcNow).ToUnixTimeMilliseconds();
        }

        [Fact]
        public void Without_a_time_zone_the_next_run_is_reckoned_in_utc()
        {
            // Now is Wednesday 2025-01-29 10:30 UTC; the schedule runs on the 31st at 09:00.
            var calculator = new NextRunTimeCalculator(new FixedClock(new DateTime(2025, 1, 29, 10, 30, 0, DateTimeKind.Utc)));

            var next = calculator.Calculate(new SubscribeSchedule { Frequency = "Monthly", DayOfMonth = 31, Time = new TimeSpan(9, 0, 0) });

            // The 31st is still ahead in January, so the run is two days on at 09:00; DateTime
            // equality compares ticks only, so the unspecified Kind does not matter.
            Assert.Equal(new DateTime(2025, 1, 31, 9, 0, 0), next);
        }
    }
}
