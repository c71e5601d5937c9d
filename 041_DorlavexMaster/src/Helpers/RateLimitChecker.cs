using System;

namespace Dorlavex.Master.Helpers
{
    /// <summary>
    /// Decides whether another request fits within a fixed window of the given length.
    /// </summary>
    public class RateLimitChecker
    {
        public RateLimitChecker(DateTime? startedAt, int? requestCount, int requestValue, TimeSpan timeSpan)
        {
            StartedAt = startedAt;
            // A missing count is treated as zero requests so far.
            RequestCount = requestCount ?? default;
            RequestValue = requestValue;
            TimeSpan = timeSpan;
        }

        private int RequestCount { get; set; }

        private int RequestValue { get; set; }

        private DateTime? StartedAt { get; set; }

        private TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// Checks whether the limit has been reached.
        /// </summary>
        /// <returns>
        /// allowedToCall bool, indicates whether we are able to call of not.
        /// startedAt DateTime, represents the time when the current period started.
        /// nextAttempt DateTime, represents the time when the current period will end.
        /// </returns>
        public (bool allowedToCall, DateTime? startedAt, DateTime nextAttempt) Check()
        {
            var currentPeriod = GetPeriods();
            var startedAt = currentPeriod.startedAt;
            var nextAttempt = currentPeriod.nextAttempt;

            // have we passed the clock end for current period
            var outOfDate = StartedAt.HasValue ? (DateTime.UtcNow >= StartedAt.Value.Add(TimeSpan)) : true;

            // have we reaquested more times than allowed and are we in the same period
            if ((RequestCount >= RequestValue) && !outOfDate)
            {
                return (false, startedAt, nextAttempt);
            }

            // allowed to call, pass back periods
            return (true, startedAt, nextAttempt);
        }

        /// <summary>
        /// Steps forward from today's UTC midnight in TimeSpan increments until the window
        /// containing now. Example: a 6 hour span at 14:00 gives 12:00 to 18:00. TimeSpan must be
        /// positive or the loop never ends.
        /// </summary>
        private (DateTime startedAt, DateTime nextAttempt) GetPeriods()
        {
            // setup the current date passed to us into a give time frame.
            var startedAt = DateTime.UtcNow.Date;

            // loop until we get the frame that is currently true
            while (startedAt.Add(TimeSpan) < DateTime.UtcNow)
            {
                startedAt = startedAt.Add(TimeSpan);
            }

            return (startedAt, startedAt.Add(TimeSpan));
        }
    }
}
