/*
 * Defines a histogram of retained earnings mappings per statement. It also defines tag keys and a
 * metric-type value that callers can attach when they record to it.
 */
using System.Diagnostics.Metrics;

namespace Shared.Logging.Instrumentation
{
    /// <summary>
    /// Financial statements metrics.
    /// </summary>
    public static class FSMetrics
    {
        public const string MetricTypeKey = "metric.type";
        public const string MetricTypeRetainedEarningsMappingCount = "retained_earnings.mapping_count";
        public const string OrganisationSubdomainKey = "organisation.subdomain";

        /// <summary>
        /// Created on Metrics.Meter, so it is published under the same meter as the job metrics.
        /// </summary>
        public static readonly Histogram<int> RetainedEarningsMappingsHistogram =
            Metrics.Meter.CreateHistogram<int>("fs.retained_earnings.mappings", "{mapping}", "Retained earnings mappings per statement.");
    }
}
