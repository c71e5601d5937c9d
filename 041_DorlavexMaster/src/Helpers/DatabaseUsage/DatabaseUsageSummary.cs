/*
 * Holds one database's usage figures for a period: build count, last successful build duration,
 * total build time and size in megabytes. Both durations start at TimeSpan.Zero.
 */
using System;

namespace Dorlavex.Master.Helpers.DatabaseUsage
{
    public class DatabaseUsageSummary
    {
        public int DatabaseId { get; set; }

        public int NumberBuildsForPeriod { get; set; }

        public TimeSpan LastSuccessfulBuildDuration { get; set; } = TimeSpan.Zero;

        public TimeSpan TotalBuildTimeForPeriod { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// In megabytes
        /// </summary>
        public decimal SizeInMegabytes { get; set; }
    }
}
