/*
 * Reports the deletion of a solution as one health-check metric. Its JSON detail holds the
 * solution name and whether the solution's items were kept. The request is built inside the
 * producer lambda from the sender's context (licence, send time, user), so nothing is built when
 * the sender skips it.
 */
using Dorlavex.Cloud.HealthCheck;
using Newtonsoft.Json;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.SolutionTemplates
{
    public class SendDeleteSolutionMetric : ISendDeleteSolutionMetric
    {
        public SendDeleteSolutionMetric(IHealthCheckSender healthCheckSender)
        {
            HealthCheckSender = healthCheckSender;
        }

        private IHealthCheckSender HealthCheckSender { get; }

        public void SendDeleteHealthCheckMetric(Solution solution, bool keepItems)
        {
            HealthCheckSender.Send(metricsContext => CreateMetric(metricsContext, solution, keepItems));
        }

        /// <summary>
        /// keepItems is copied into the detail as items_kept, and the metric name is fixed.
        /// </summary>
        private static MetricsRequestModel CreateMetric(MetricsContext metricsContext, Solution solution, bool keepItems)
        {
            return new()
            {
                LicenceName = metricsContext.LicenceName,
                Metrics = new()
                {
                    new ()
                    {
                        // Count 1 marks a single deletion event.
                        Count = 1,
                        Group = null,
                        Detail = JsonConvert.SerializeObject(new
                        {
                            name = solution.Name,
                            items_kept = keepItems,
                        }, Formatting.Indented),
                        Name = "Solution Deletion",
                        Moment = metricsContext.SendTime, 
                        Product = "Dorlavex",
                        OrgUserID = metricsContext.OrgUserID, 
                    }
                }
            };
        }
    }
}
