/*
 * Reports the creation of a solution as a single health-check metric. SendCreateHealthCheckMetric
 * hands a producer to the injected sender, which decides whether and when to run it. CreateMetric
 * copies the licence name, send time and user from the context. It serialises counts of the
 * solution's parts as indented JSON in Detail.
 */
using System;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Models.Solutions;
using Newtonsoft.Json;

namespace Dorlavex.Models.SolutionTemplates
{
    public class SendCreateSolutionMetric : ISendCreateSolutionMetric
    {
        public SendCreateSolutionMetric(IHealthCheckSender healthCheckSender)
        {
            HealthCheckSender = healthCheckSender;
        }
        
        private IHealthCheckSender HealthCheckSender { get; }

        
        public void SendCreateHealthCheckMetric(Solution solution)
        {
            // The solution is captured by the lambda, so its counts are read only when the sender
            // invokes it. With HealthCheckSender that happens on a background task.
            HealthCheckSender.Send(metricsContext => CreateMetric(metricsContext, solution));
        }
        
        private static MetricsRequestModel CreateMetric(MetricsContext metricsContext, Solution solution)
        {
            return new()
            {
                LicenceName = metricsContext.LicenceName,
                Metrics = new()
                {
                    new ()
                    {
                        // Each creation counts as one event with no group.
                        Count = 1,
                        Group = null,
                        Detail = JsonConvert.SerializeObject(new
                        {
                            name = solution.Name,
                            required_mapping = SolutionRequiresMapping(solution),
                            databases = solution.Databases.Count,
                            favourite_queries = solution.Favourites.Count,
                            dashboards = solution.Dashboards.Count,
                            integration_profiles = solution.Integrations.Count,
                            sync_scripts = solution.SyncScripts.Count,
                            profiles = solution.Profiles.Count,
                            calendars = solution.Calendars.Count,
                            defined_periods = solution.CustomPeriodTypes.Count
                        }, Formatting.Indented),
                        Name = "Solution Creation",
                        Moment = metricsContext.SendTime, 
                        Product = "Dorlavex",
                        OrgUserID = metricsContext.OrgUserID, 
                    }
                }
            };
        }

        /// <summary>
        /// True only when no database is bundled but dashboards or favourites are. For example, 0
        /// databases and 2 dashboards gives true, while 1 database gives false whatever else is
        /// present.
        /// </summary>
        private static bool SolutionRequiresMapping(Solution solution)
        {
            return solution.Databases.Count == 0 && (solution.Dashboards.Count > 0 || solution.Favourites.Count > 0);
        }
    }
}
