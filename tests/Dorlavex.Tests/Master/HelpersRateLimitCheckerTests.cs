using System;
using Dorlavex.Master.Helpers;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The fixed-window rate limit that throttles calls (e.g. custom actions' outside calls).
    /// </summary>
    public class HelpersRateLimitCheckerTests
    {
        [Theory]
        [InlineData(-10, 5, 5, false)]   // limit reached inside the window
        [InlineData(-10, 4, 5, true)]    // one call left
        [InlineData(-70, 9, 5, true)]    // window over: the count no longer holds
        [InlineData(null, 9, 5, true)]   // never started
        [InlineData(-10, null, 1, true)] // no count yet
        public void AllowsCallsWithinTheLimitOfTheCurrentWindow(int? startedMinutesAgo, int? count, int limit, bool allowed)
        {
            var startedAt = startedMinutesAgo.HasValue ? DateTime.UtcNow.AddMinutes(startedMinutesAgo.Value) : (DateTime?)null;

            var result = new RateLimitChecker(startedAt, count, limit, TimeSpan.FromHours(1)).Check();

            Assert.Equal(allowed, result.allowedToCall);
        }

        [Fact]
        public void ReportsTheWindowThatHoldsNow()
        {
            var (_, startedAt, nextAttempt) = new RateLimitChecker(null, 0, 1, TimeSpan.FromHours(6)).Check();

            Assert.Equal(TimeSpan.FromHours(6), nextAttempt - startedAt.Value);
            Assert.InRange(DateTime.UtcNow, startedAt.Value, nextAttempt);
            Assert.Equal(0, startedAt.Value.TimeOfDay.Ticks % TimeSpan.FromHours(6).Ticks);
        }
    }
}
