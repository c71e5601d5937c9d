/*
 * Metric kinds: health check is 0 and telemetry is 1.
 */
namespace Dorlavex.Controllers.API
{
    public enum MetricTypes
    {
        HealthCheck = 0,
        Telemetry = 1,
    }
}
