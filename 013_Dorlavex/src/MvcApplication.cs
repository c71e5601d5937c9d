/*
 * Sets up OpenTelemetry tracing and metrics when the OTEL_ENABLED environment variable parses as
 * true. The tracer and meter providers are stored in the fields Application_End disposes, take
 * their resource attributes from OtelResourceBuilder, and both export over OTLP to the same
 * endpoint.
 */
using System;
using System.Web;
using NLog;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Instrumentation.AspNet;
using OpenTelemetry.Instrumentation.SqlClient;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using OpenTelemetry.ResourceDetectors.AWS;

namespace Dorlavex
{
    public partial class MvcApplication
    {
        private void SetupApm()
        {
            var isOpenTelemetryEnabled = Environment.GetEnvironmentVariable("OTEL_ENABLED");
            // Missing, unparsable or false values all skip setup and leave both providers null;
            // true and True enable it.
            if (string.IsNullOrEmpty(isOpenTelemetryEnabled) ||
                !bool.TryParse(isOpenTelemetryEnabled, out var otelEnabled) ||
                otelEnabled == false)
            {
                Logger.Info("OTEL not enabled.");
                return;
            }
            
            Logger.Info("OTEL enabled. Performing setup and injecting trace listeners.");
            
            _tracerProvider = Sdk.CreateTracerProviderBuilder()
                .SetResourceBuilder(OtelResourceBuilder())
                .AddAspNetInstrumentation(o =>
                {
                    // Requests to the health-check path, or with one specific monitoring user
                    // agent, produce no spans.
                    o.Filter = (HttpContext context) => 
                    {
                        return context.Request.Path != "/api/healthcheck/ok" 
                            && context.Request.UserAgent != "LogicMonitor";
                    };
                    o.Enrich = (System.Diagnostics.Activity activity, string eventName, object rawObject) =>
                    {
                        // Only the stop event renames the span, and spans without an http.method
                        // tag keep their name.
                        if (eventName.Equals("OnStopActivity"))
                        {
                            var method = activity.GetTagItem("http.method") as string;
                            if (method != null)
                            {
                                var route = activity.GetTagItem("http.route") as string;
                                // With a route that differs from the display name, GET and
                                // api/orders/{id} give GET api/orders/{id}; otherwise the method
                                // is prefixed to the existing display name, which gives the same
                                // text when the two are equal.
                                if (route != null && route != null && route != activity.DisplayName)
                                {
                                    //I don't want:
                                    //The span name GET/API/Planning/OverPlanningAdjustment/ConfirmAdjustment when there was an api request for GET /API/Planning/OverPlanningAdjustment/ConfirmAdjustment
                                    //I want a span name GET /API/Planning/OverPlanningAdjustment/ConfirmAdjustment
                                    activity.DisplayName = method + " " + route;
                                }
                                else
                                {
                                    //If no route, then set activity display name 
                                    activity.DisplayName = method + " " + activity.DisplayName;
                                }
                            }
                        }
                    };
                })
                // Records SQL text on spans, so query contents reach the collector (1.15.2 does so itself).
                .AddSqlClientInstrumentation()
                .AddOtlpExporter(x => x.Endpoint = new Uri("http://localhost:8200")).Build();
            
            _meterProvider = Sdk.CreateMeterProviderBuilder()
                .SetResourceBuilder(OtelResourceBuilder())
                .AddAspNetInstrumentation()
                .AddOtlpExporter(x => x.Endpoint = new Uri("http://localhost:8200"))
                .AddView("http.server.duration", new ExplicitBucketHistogramConfiguration
                {
                    Boundaries = [ 1, 10, 25, 50, 100, 200, 300, 400, 500, 750, 1000, 2500, 5000, 7500, 10000]
                })
                .Build();
        }
    }
}
