/*
 * Feeds job metrics from Hangfire's server and state-election hooks. Each job start adds one to
 * the started and running counters, and each finish takes one back from running. The elected final
 * state adds one to completed or failed, and other candidate states add nothing.
 */
using System.Collections.Generic;
using Hangfire.Server;
using Hangfire.States;
using static Shared.Logging.Instrumentation.Metrics;
using System;

namespace Dorlavex.Models.Hangfire
{
    public class HangfireMetricsFilter : IServerFilter, IElectStateFilter
    {
        /// <summary>
        /// Shared tag that marks every measurement as a Hangfire job, so these series can be told
        /// apart from other job types.
        /// </summary>
        private static KeyValuePair<string, object> hangfirejobTag = new KeyValuePair<string, object>(JobTypeKey, JobTypeHangfire);
        public void OnPerforming(PerformingContext filterContext)
        {
            // adding like this is a workaround on an open issue https://github.com/dotnet/runtime/issues/31936
            JobCounter.Add(1,
                hangfirejobTag,
                new KeyValuePair<string, object>(JobStatusKey, JobStatusStarted));
            JobCounter.Add(1,
                hangfirejobTag,
                new KeyValuePair<string, object>(JobStatusKey, JobStatusRunning));
        }

        public void OnPerformed(PerformedContext filterContext)
        {
            // Pairs with the running increment in OnPerforming, so the running series counts only
            // jobs still executing.
            JobCounter.Add(-1,
                hangfirejobTag,
                new KeyValuePair<string, object>(JobStatusKey, JobStatusRunning));
        }

        public void OnStateElection(ElectStateContext context)
        {
            if (context.CandidateState is SucceededState successCandidate)
            {
                // PerformanceDuration is in milliseconds while the histogram takes whole seconds;
                // e.g. 2600 ms gives 2.6 s, which Convert.ToInt32 rounds to 3.
                TimeSpan duration = TimeSpan.FromMilliseconds(successCandidate.PerformanceDuration);
                JobCounter.Add(1,
                    hangfirejobTag,
                    new KeyValuePair<string, object>(JobStatusKey, JobStatusCompleted));
                JobHistogram.Record(Convert.ToInt32(duration.TotalSeconds), hangfirejobTag);
            }
            else if (context.CandidateState is FailedState)
            {
                JobCounter.Add(1,
                hangfirejobTag,
                new KeyValuePair<string, object>(JobStatusKey, JobStatusFailed));
            }
        }
    }
}
