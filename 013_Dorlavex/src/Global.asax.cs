/*
 * Handles the ASP.NET application's lifecycle events. Application_Start configures antiforgery,
 * Web API with Swagger and optional response logging, MVC filters, routes, bundles, model binders
 * and view engines, then OpenTelemetry, whose providers stay in the two fields until
 * Application_End disposes them. Each request is first marked as needing a writable session, may
 * be downgraded to read-only by a cookie once its handler is known, and has its handler wrapped so
 * the declared session interface matches. At request end the AppContext is disposed and every
 * response cookie is adjusted, and unhandled errors are rendered by ErrorController.
 */
using System.Reflection;
using System.Web.Http;

namespace Dorlavex
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Http;
    using System.Web.Mvc;
    using System.Web.Optimization;
    using System.Web.Routing;
    using Dorlavex.ErrorHandling;
    using Dorlavex.Identity;
    using Dorlavex.Models.Bindings;
    using Dorlavex.Security;
    using Shared.Cache;

    using OpenTelemetry;
    using OpenTelemetry.Exporter;
    using OpenTelemetry.Instrumentation.AspNet;
    using OpenTelemetry.Instrumentation.SqlClient;
    using OpenTelemetry.Metrics;
    using OpenTelemetry.Resources;
    using OpenTelemetry.Trace;
    using OpenTelemetry.ResourceDetectors.AWS;

    using NLog;

    public partial class MvcApplication : HttpApplication
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        // Global OTel providers managed for the entire app lifecycle.
        // They will be set to instances only if they are enabled via env variable.
        private TracerProvider _tracerProvider;
        private MeterProvider _meterProvider;

        /// <summary>
        /// The explicit Order values fix the two filters' relative positions regardless of
        /// insertion order; SharedExceptionFilter has the higher value.
        /// </summary>
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // Add the default handler first, then our own that will translate standard http status codes.

            filters.Add(new HandleErrorAttribute(), -10);
            filters.Add(new SharedExceptionFilter(), -5);
        }

        /// <summary>
        /// Routes are tried in the order added and the first match wins, so the specific
        /// sessionless and analytics routes must precede Default, and the catch-all BF route must
        /// follow it.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.ashx/{*pathInfo}");

            // Chart Controller (i.e. asp.net controller) routes
            routes.MapRoute(
                "SessionlessWidgetQuery",
                "Query/WidgetQuery/",
                new { controller = "SessionlessQuery", action = "WidgetQuery" },
                namespaces: new[] { "Dorlavex.Controllers" }
            );

            routes.MapRoute(
                "SessionlessPresentationWidgetQuery",
                "Query/PresentationWidgetQuery/",
                new { controller = "SessionlessQuery", action = "PresentationWidgetQuery" },
                namespaces: new[] { "Dorlavex.Controllers" }
            );

            routes.MapRoute(
                "SessionlessEmbeddedWidgetQuery",
                "Query/EmbeddedFavouriteQuery/",
                new { controller = "SessionlessQuery", action = "EmbeddedFavouriteQuery" },
                namespaces: new[] { "Dorlavex.Controllers" }
            );

            // The catch-all tail lets every path below one database id, such as
            // analytics/database/7/a/b, reach the same Analytics.Database action.
            routes.MapRoute(
                name: "Analytics_ClientSideRouting",
                url: "analytics/database/{id}/{*catchall}",
                defaults: new { controller = "Analytics", action = "Database" }
            );

            routes.MapRoute(
            name: "AnalyticsModeBuilder_Root",
                url: "analytics/mode-builder/database/{id}",
                defaults: new { controller = "Analytics", action = "ModeBuilderDatabase" }
            );

            routes.MapRoute(
                name: "AnalyticsModeBuilder_ClientSideRouting",
                url: "analytics/mode-builder/database/{id}/{*catchall}",
                defaults: new { controller = "Analytics", action = "ModeBuilderDatabase" }
            );

            // Matches up to three segments; clearing UseNamespaceFallback means a controller
            // missing from Dorlavex.Controllers is not found instead of being looked up in other
            // namespaces.
            routes.MapRoute(
                name: "Default", // Route name
                url: "{controller}/{action}/{id}", // URL with parameters
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }, // Parameter defaults
                namespaces: new[] { "Dorlavex.Controllers" }
            ).DataTokens["UseNamespaceFallback"] = false;

            // Default already takes any URL of three or fewer segments, so this route only sees
            // longer ones: Reports/List/a/b gives controller Reports, action List and catchall
            // a/b.
            routes.MapRoute(
                name: "BFClientSideRouting", // Route name
                url: "{Controller}/{action}/{*catchall}", // URL with parameters
                defaults: new { Controller = "Home", action = "BF" },
                namespaces: new[] { "Dorlavex.Controllers" }
            );
        }

        /// <summary>
        /// Both providers are null when SetupApm found OTEL disabled; disposing them shuts them
        /// down so buffered telemetry is exported before exit.
        /// </summary>
        protected void Application_End()
        {
            _tracerProvider?.Dispose();
            _meterProvider?.Dispose();
        }

        /// <summary>
        /// Runs on every response so each outgoing cookie gets its properties set before it is
        /// sent, and the request's AppContext is disposed.
        /// </summary>
        protected void Application_EndRequest()
        {
            // The request this application serves: Mono resumes the pipeline after an async handler without HttpContext.Current.
            var context = Context;
            AppContext.DisposeAtRequestEnd(new HttpContextWrapper(context));
            var cookies = context.Response.Cookies;
            // Get is only asked for names already on the response, so the loop visits existing
            // cookies without adding any.
            foreach (var cookieKey in cookies.AllKeys)
            {
                var cookie = cookies.Get(cookieKey);
                EnsureCookiePropertiesAreValid.SetCookieProperties(context.Request, cookie);
            }
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            var processedError = new ProcessError(new HttpContextWrapper(HttpContext.Current), Server.GetLastError());

            // Stays null when the error is a not-found error or logging fails, and is passed to
            // the error view either way.
            int? logID = null;

            if (!processedError.IsNotFoundError)
            {
                // Any exception from creating the AppContext or from logging is swallowed so the
                // error page is still rendered.
                try
                {
                    logID = AppContext.GetOrCreateFromCurrentHttpContext().Master.LogErrorLogger.LogException(
                        exception: processedError.Exception,
                        type: "EXCEPTION",
                        url: processedError.Url,
                        browser: processedError.Browser
                    );
                }
                catch
                {
                }
            }

            // The route values hand the exception, message, log id and status code to
            // ErrorController without going through the route table.
            RouteData routeData = new RouteData();
            routeData.Values.Add("controller", "Error");
            routeData.Values.Add("action", "Index");
            routeData.Values.Add("exception", processedError.Exception);
            routeData.Values.Add("message", processedError.Message);
            routeData.Values.Add("logID", logID);
            routeData.Values.Add("statusCode", processedError.StatusCode);

            // Clearing the response drops any partial output, clearing the error stops ASP.NET
            // from showing its own error page, and TrySkipIisCustomErrors keeps IIS from replacing
            // this response with its configured error page.
            Response.Clear();
            Server.ClearError();
            Response.TrySkipIisCustomErrors = true;

            // The controller is executed directly through IController, so the page is rendered
            // within the failing request.
            var errorController = new Dorlavex.Controllers.ErrorController();
            ((IController)errorController).Execute(new RequestContext(new HttpContextWrapper(this.Context), routeData));
        }

        protected void Application_PostAuthorizeRequest()
        {
            // Every request starts out requiring a writable session;
            // Application_PostMapRequestHandler, which runs later in the pipeline, may downgrade
            // it.
            HttpContext.Current.SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior.Required);
        }

        protected void Application_PostMapRequestHandler()
        {
            // debug, server-side toggle to disable global write-locks (i.e. sessions).
            var readOnly = Request.Cookies.Get("Feature_DisableGlobalSessionLock") is {Value: { } dorlavexRole } && dorlavexRole.ToLower() == "true";
            // Only the cookie value true, in any letter case, enables read-only; a missing cookie
            // or any other value keeps the Required behavior.
            if (readOnly)
            {
                HttpContext.Current.SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior.ReadOnly);
            }

            // Mono's session module reads no SetSessionStateBehavior, only the handler's IRequiresSessionState/IReadOnlySessionState:
            // a handler that declares less than asked (Web API's declares neither) is handed on through one that declares it.
            if (Context.Handler is { } handler && !(readOnly ? handler is System.Web.SessionState.IReadOnlySessionState : handler is System.Web.SessionState.IRequiresSessionState))
            {
                // Example: a Web API handler declaring neither interface gets SessionHandler when
                // writable, and a handler declaring only IRequiresSessionState gets
                // ReadOnlySessionHandler when read-only. A null handler is left alone.
                Context.Handler = readOnly ? new ReadOnlySessionHandler(handler) : new SessionHandler(handler);
            }
        }

        /// <summary>
        /// Forwards the request to the wrapped handler and differs from it only by declaring
        /// IRequiresSessionState.
        /// </summary>
        private class SessionHandler(IHttpHandler handler) : HttpTaskAsyncHandler, System.Web.SessionState.IRequiresSessionState
        {
            public override Task ProcessRequestAsync(HttpContext context)
            {
                // Asynchronous handlers are bridged from their Begin/End pair into a Task;
                // synchronous ones run inline, and any exception they throw surfaces directly from
                // this method.
                if (handler is IHttpAsyncHandler asyncHandler)
                {
                    return Task.Factory.FromAsync(asyncHandler.BeginProcessRequest, asyncHandler.EndProcessRequest, context, null);
                }

                handler.ProcessRequest(context);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// IReadOnlySessionState inherits IRequiresSessionState, so this declares read-only session
        /// access on top of the same forwarding.
        /// </summary>
        private class ReadOnlySessionHandler(IHttpHandler handler) : SessionHandler(handler), System.Web.SessionState.IReadOnlySessionState;

        /// <summary>
        /// Swagger is attached to the global configuration before GlobalConfiguration.Configure
        /// runs WebApiConfig.Register and initializes it, and response logging is added only after
        /// that.
        /// </summary>
        protected void Application_Start()
        {
            // Antiforgery tokens are tied to the NameIdentifier claim, antiforgery stops emitting
            // X-Frame-Options, and MVC stops adding its version header.
            AntiForgeryConfig.UniqueClaimTypeIdentifier = System.Security.Claims.ClaimTypes.NameIdentifier;
            AntiForgeryConfig.SuppressXFrameOptionsHeader = true;
            MvcHandler.DisableMvcResponseHeader = true;

            AreaRegistration.RegisterAllAreas();
            SwaggerConfig.Register(GlobalConfiguration.Configuration);
            GlobalConfiguration.Configure(WebApiConfig.Register);
            ConfigureResponseLogging();
            
            RegisterGlobalFilters(GlobalFilters.Filters);
            App_Start.Filters.Start();
            RegisterRoutes(RouteTable.Routes);
            BundleConfig.RegisterBundles(BundleTable.Bundles);

            // One UTC binder instance serves both DateTime and DateTime?, while GlobalIdentifier
            // gets separate binders that differ only in whether null is allowed.
            var utcDateTimeBinder = new UTCDateTimeModelBinder();
            ModelBinders.Binders.Add(typeof(DateTime), utcDateTimeBinder);
            ModelBinders.Binders.Add(typeof(DateTime?), utcDateTimeBinder);
            ModelBinders.Binders.Add(typeof(GlobalIdentifier), new GlobalIdentifierBinder(isNullable: false));
            ModelBinders.Binders.Add(typeof(GlobalIdentifier?), new GlobalIdentifierBinder(isNullable: true));

            RemoveWebFormViewEngine();
            SetupApm();

            // Exceptions from tasks that nobody awaited are only logged here; the handler does not
            // mark them observed.
            TaskScheduler.UnobservedTaskException += (object o, UnobservedTaskExceptionEventArgs ea) =>
            {
                Logger.Error(ea.Exception, "Unobserved task exception! DO NOT IGNORE");
            };
        }

        private void ConfigureResponseLogging()
        {
            // TryParse leaves false for a missing or unparsable value, so only true in any letter
            // case adds LogRouteFilter; yes or 1 leave logging off.
            bool.TryParse(ConfigurationManager.AppSettings["ResponseLoggingEnabled"], out var respLoggingEnabled);
            if (respLoggingEnabled)
            {
                GlobalConfiguration.Configure(WebApiConfig.RegisterResponseLogging);
            }
        }

        protected void Session_End()
        {
            // When the user logs out, the session cache is cleared.
            InProcCache.ClearSession(this.Session?.SessionID, null);

            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.
        }

        protected void Session_Start()
        {
        }

        /// <summary>
        /// Called once for each provider, so traces and metrics each get a fresh builder; the
        /// version comes from the executing assembly, and the other attributes come from app
        /// settings, the machine name and the site name.
        /// </summary>
        private static ResourceBuilder OtelResourceBuilder()
        {
            return ResourceBuilder.CreateDefault()
                .AddDetector(new AWSEC2ResourceDetector()) // add aws discover of host / region for perf data, but first so svc/telemetry overwrite
                .AddTelemetrySdk()
                .AddService(
                    serviceName: ConfigurationManager.AppSettings["ServiceName"],
                    serviceVersion: Assembly.GetExecutingAssembly().GetName().Version.ToString()
                )
                .AddAttributes(new System.Collections.Generic.Dictionary<string, object>
                {
                    { "sitename", System.Web.Hosting.HostingEnvironment.SiteName },
                    { "deployment.environment", ConfigurationManager.AppSettings["Environment"] },
                    { "host.name", Environment.MachineName },
                    { "service.branding", ConfigurationManager.AppSettings["ApplicationBranding"] }
                });
        }

        /// <summary>
        /// Records the last WebFormViewEngine found and removes it only after the loop, because
        /// removing during the foreach would break the enumeration; with no such engine nothing
        /// changes.
        /// </summary>
        private static void RemoveWebFormViewEngine()
        {
            IViewEngine webFormViewEngine = null;
            foreach (IViewEngine viewEngine in ViewEngines.Engines)
            {
                if (viewEngine is WebFormViewEngine)
                {
                    webFormViewEngine = viewEngine;
                }
            }
            if (webFormViewEngine != null)
            {
                ViewEngines.Engines.Remove(webFormViewEngine);
            }
        }
    }
}
