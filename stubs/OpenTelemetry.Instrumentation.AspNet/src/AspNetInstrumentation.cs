// Stand-in for OpenTelemetry.Instrumentation.AspNet: AddAspNetInstrumentation on the tracer and meter builders, its
// options, and the HTTP module that starts a server activity when a request begins and stops it (with status code,
// route, the Enrich hook and a duration measurement) when it ends.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Web;
using System.Web.Routing;
using OpenTelemetry.Instrumentation.AspNet;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

[assembly: PreApplicationStartMethod(typeof(TelemetryHttpModule), "Register")]

namespace OpenTelemetry.Instrumentation.AspNet
{
    public class AspNetInstrumentationOptions
    {
        public Func<HttpContext, bool> Filter { get; set; }

        public Action<Activity, string, object> Enrich { get; set; }
    }

    public sealed class TelemetryHttpModule : IHttpModule
    {
        internal const string Name = "OpenTelemetry.Instrumentation.AspNet";
        internal static readonly ActivitySource ActivitySource = new ActivitySource(Name);
        internal static readonly Meter Meter = new Meter(Name);
        private static readonly Histogram<double> Duration = Meter.CreateHistogram<double>("http.server.duration", "ms");
        private static readonly object ActivityKey = typeof(TelemetryHttpModule);

        internal static AspNetInstrumentationOptions TraceOptions { get; set; }

        public static void Register()
        {
            HttpApplication.RegisterModule(typeof(TelemetryHttpModule));
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += (sender, e) => OnBegin(((HttpApplication)sender).Context);
            context.EndRequest += (sender, e) => OnEnd(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static void OnBegin(HttpContext context)
        {
            context.Items[ActivityKey] = Stopwatch.StartNew();
            var options = TraceOptions;
            if (options == null || (options.Filter != null && !options.Filter(context)))
            {
                return;
            }
            var request = context.Request;
            // The activity starts with no parent taken from the request's trace headers, unlike
            // the real module, which extracts the incoming context with the configured propagator.
            var activity = ActivitySource.StartActivity(request.Path, ActivityKind.Server);
            if (activity == null)
            {
                return;
            }
            activity.SetTag("http.method", request.HttpMethod);
            activity.SetTag("http.host", request.Url.Host);
            activity.SetTag("http.target", request.Url.PathAndQuery);
            activity.SetTag("http.user_agent", request.UserAgent);
            activity.SetTag("http.url", request.Url.ToString());
            options.Enrich?.Invoke(activity, "OnStartActivity", request);
            context.Items[typeof(Activity)] = activity;
        }

        private static void OnEnd(HttpContext context)
        {
            var response = context.Response;
            if (context.Items[typeof(Activity)] is Activity activity)
            {
                activity.SetTag("http.status_code", response.StatusCode);
                if (context.Request.RequestContext?.RouteData?.Route is Route route)
                {
                    activity.SetTag("http.route", route.Url);
                }
                if (response.StatusCode >= 500)
                {
                    activity.SetStatus(ActivityStatusCode.Error);
                }
                // Enrich is called only with OnStartActivity and OnStopActivity here; an unhandled
                // request error never reaches it as OnException, as it does in the library.
                TraceOptions?.Enrich?.Invoke(activity, "OnStopActivity", response);
                activity.Stop();
            }
            if (context.Items[ActivityKey] is Stopwatch stopwatch)
            {
                Duration.Record(stopwatch.Elapsed.TotalMilliseconds,
                    new KeyValuePair<string, object>("http.method", context.Request.HttpMethod),
                    new KeyValuePair<string, object>("http.status_code", response.StatusCode));
            }
        }
    }
}

namespace OpenTelemetry.Trace
{
    public static class TracerProviderBuilderExtensions
    {
        public static TracerProviderBuilder AddAspNetInstrumentation(this TracerProviderBuilder builder, Action<AspNetInstrumentationOptions> configure = null)
        {
            var options = new AspNetInstrumentationOptions();
            configure?.Invoke(options);
            TelemetryHttpModule.TraceOptions = options;
            return builder.AddSource(TelemetryHttpModule.Name);
        }
    }
}

namespace OpenTelemetry.Metrics
{
    public static class MeterProviderBuilderExtensions
    {
        public static MeterProviderBuilder AddAspNetInstrumentation(this MeterProviderBuilder builder)
        {
            return builder.AddMeter(TelemetryHttpModule.Name);
        }
    }
}
