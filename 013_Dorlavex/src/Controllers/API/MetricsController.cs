/*
 * Accepts client-posted metrics at api/metrics and routes them by type. Health-check metrics are
 * forwarded through HealthCheckMetricSender together with the system and licence settings.
 * Telemetry metrics go to a TelemetryMetricsHandler along with the caller's user agent. A posted
 * metric may also carry a Slack message, which is sent to the webhook mapped to its channel name
 * without waiting for the outcome.
 */
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Controllers.API.Metrics;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Flurl.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/metrics")]
    public class MetricsController : BaseApiController
    {
        public MetricsController(ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings)
        {
            LicenceSettings = licenceSettings;
            SystemSettings = systemSettings;
        }

        private ILicenceSettingContext LicenceSettings { get; }
        private ISystemSettingRepository SystemSettings { get; }

        [HttpPost]
        public void AddMetric(ApiGenericMetricModel model)
        {
            // The metric object is built from name and detail up front, though only the
            // health-check branch uses it.
            var metric = new MetricModelBuilder()
                .WithDetail(model.Detail)
                .WithName(model.Name)
                .Build();

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a MetricTypes member, so an unknown type fails before anything is sent. The
            // pattern test then unwraps the boxed value.
            var parsedType = Enum.Parse(typeof(MetricTypes), model.MetricType);
            if (parsedType is MetricTypes metricType)
                switch (metricType)
                {
                    case MetricTypes.HealthCheck:
                        HealthCheckMetricSender.SendHealthCheckMetric(SystemSettings, LicenceSettings, metric);
                        break;
                    case MetricTypes.Telemetry:
                        // userGuid is optional: if Detail lacks the key, the out value is null and
                        // UserGuid stays null.
                        model.Detail.TryGetValue("userGuid", out var userGuid);

                        var handler = new TelemetryMetricsHandler();
                        handler.Handle(new TelemetryMetricsHandlerCommand
                        {
                            AppContext = AppContext,
                            Details = model.Detail,
                            MetricName = model.Name,
                            UserAgent = Request.Headers.UserAgent?.ToString() ?? "",
                            UserGuid = userGuid?.ToString()
                        });
                        break;
                }

            if (model.Slack != null)
            {
                try
                {
                    // The post is started but not awaited, so the action returns before Slack
                    // answers. The catch covers only synchronous failures, such as a channel
                    // missing from the webhook map (KeyNotFoundException).
                    var nonBlockingCall = new FlurlClient(GetSlackWebhooks()[model.Slack.Channel])
                        .Request()
                        .PostStringAsync(model.Slack.Body);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds a new channel-to-webhook map on each call; keys must match channel names exactly,
        /// case included.
        /// </summary>
        internal Dictionary<string, string> GetSlackWebhooks()
        {
            return new Dictionary<string, string>()
            {
                { "fs-feedback", "https://hooks.slack.com/services/YOUR_FS_FEEDBACK_WEBHOOK" },
                { "rebates-feedback", "https://hooks.slack.com/services/YOUR_REBATES_FEEDBACK_WEBHOOK" },
                { "testing", "https://hooks.slack.com/services/YOUR_TESTING_WEBHOOK" },
                { "analytics-feedback", "https://hooks.slack.com/services/YOUR_ANALYTICS_FEEDBACK_WEBHOOK" },
                { "bf-feedback", "https://hooks.slack.com/services/YOUR_BF_FEEDBACK_WEBHOOK" },
                { "cx-feedback", "https://hooks.slack.com/services/YOUR_CX_FEEDBACK_WEBHOOK" }
            };
        }

        public class ApiGenericMetricModel
        {
            /// <summary>
            /// Defaults to the health-check type when the client omits MetricType.
            /// </summary>
            public string MetricType { get; set; } = MetricTypes.HealthCheck.ToString();
            public IDictionary<string, object> Detail { get; set; }
            public string Name { get; set; }
            public SlackModel Slack { get; set; }
        }
    }

    public class SlackModel
    {
        public string Channel { get; set; }
        public string Body { get; set; }
    }
}
