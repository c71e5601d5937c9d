/*
 * Internal source that produces one health-check MetricModel per call.
 */
using Dorlavex.Cloud.HealthCheck;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
    internal interface IMetricsGenerator
    {
        MetricModel Generate();
    }
}
