/*
 * Reports an install or upgrade of a solution as one health-check metric. The caller's operation
 * string becomes the metric name. The JSON detail records the solution name, Success or Failure,
 * and whether mapping was needed. The request is built inside the producer passed to the injected
 * sender.
 */
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Models.Solutions;
using Newtonsoft.Json;

namespace Dorlavex.Models.SolutionTemplates
{
    public class SendInstallOrUpgradeSolutionMetric : ISendInstallOrUpgradeSolutionMetric
    {
        public SendInstallOrUpgradeSolutionMetric(IHealthCheckSender healthCheckSender)
        {
            HealthCheckSender = healthCheckSender;
        }
        
        private IHealthCheckSender HealthCheckSender { get; }

        
        /// <summary>
        /// success is passed explicitly, so CreateMetric's default of true never applies from this
        /// call.
        /// </summary>
        public void SendCreateHealthCheckMetric(Solution solution, string operation, bool requiredMapping, bool success)
        {
            HealthCheckSender.Send(metricsContext => CreateMetric(metricsContext, solution, operation, requiredMapping, success));
        }
        
        private static MetricsRequestModel CreateMetric(MetricsContext metricsContext, Solution solution, string operation, bool requiredMapping, bool success = true)
        {
            return new()
            {
                LicenceName = metricsContext.LicenceName,
                Metrics = new()
                {
                    new ()
                    {
                        // One event per call. Unlike the create and delete metrics, the name comes
                        // from operation rather than a fixed string.
                        Count = 1,
                        Group = null,
                        Detail = JsonConvert.SerializeObject(new
                        {
                            solution_name = solution.Name,
                            status = success ? "Success" : "Failure",
                            required_mapping = requiredMapping,
                        }, Formatting.Indented),
                        Name = operation,
                        Moment = metricsContext.SendTime, 
                        Product = "Dorlavex",
                        OrgUserID = metricsContext.OrgUserID, 
                    }
                }
            };
        }
        
    }
}
