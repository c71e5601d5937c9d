// Stand-in for Microsoft.Owin.Host.SystemWeb's OwinHttpModule: runs the OWIN start-up class once, then runs the
// middleware chain for every request with the request's OWIN environment dictionary, in stages as the integrated
// pipeline does: the middleware before a stage marker (UseStageMarker) at that System.Web event, what follows the last
// marker at PreRequestHandlerExecute (after the session state is acquired). A request a stage answers itself (a
// middleware that does not call on) ends there.
// The start-up class comes from the appSetting owin:appStartup ("Namespace.Type, Assembly"), else an assembly's
// [OwinStartup], else a class named Startup in a namespace named after its assembly; owin:AutomaticAppStartup=false
// turns the host off. The user the chain sets (server.User) becomes HttpContext.User; what middlewares hand to
// server.OnSendingHeaders runs at EndRequest, after the handler, while the response is still buffered.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Microsoft.Owin.Builder;
using Owin;

[assembly: PreApplicationStartMethod(typeof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart), "Initialize")]

namespace Microsoft.Owin.Host.SystemWeb
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class PreApplicationStart
    {
        public static void Initialize()
        {
            if (!string.Equals(ConfigurationManager.AppSettings["owin:AutomaticAppStartup"], "false", StringComparison.OrdinalIgnoreCase))
            {
                HttpApplication.RegisterModule(typeof(OwinHttpModule));
            }
        }
    }

    public sealed class OwinHttpModule : IHttpModule
    {
        internal const string EnvironmentKey = "owin.Environment";

        private static readonly object StartLock = new object();
        private static readonly CancellationTokenSource AppDisposing = new CancellationTokenSource();
        private static List<KeyValuePair<string, AppFunc>> _stages;
        private static bool _started;

        public void Init(HttpApplication context)
        {
            EnsureStarted();
            if (_stages == null)
            {
                return;
            }
            var events = new Dictionary<string, Action<BeginEventHandler, EndEventHandler>>
            {
                ["Authenticate"] = context.AddOnAuthenticateRequestAsync,
                ["PostAuthenticate"] = context.AddOnPostAuthenticateRequestAsync,
                ["Authorize"] = context.AddOnAuthorizeRequestAsync,
                ["PostAuthorize"] = context.AddOnPostAuthorizeRequestAsync,
                ["ResolveCache"] = context.AddOnResolveRequestCacheAsync,
                ["PostResolveCache"] = context.AddOnPostResolveRequestCacheAsync,
                ["MapHandler"] = context.AddOnMapRequestHandlerAsync,
                ["PostMapHandler"] = context.AddOnPostMapRequestHandlerAsync,
                ["AcquireState"] = context.AddOnAcquireRequestStateAsync,
                ["PostAcquireState"] = context.AddOnPostAcquireRequestStateAsync,
                ["PreHandlerExecute"] = context.AddOnPreRequestHandlerExecuteAsync,
            };
            foreach (var stage in _stages)
            {
                var helper = new EventHandlerTaskAsyncHelper((sender, e) => RunPipeline((HttpApplication)sender, stage.Value));
                events[stage.Key](helper.BeginEventHandler, helper.EndEventHandler);
            }
            context.EndRequest += (sender, e) => RunSendingHeaders(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static void EnsureStarted()
        {
            lock (StartLock)
            {
                if (_started)
                {
                    return;
                }
                _started = true;
                var startup = FindStartup();
                if (startup == null)
                {
                    return;
                }
                var builder = new AppBuilder();
                builder.Properties["host.OnAppDisposing"] = AppDisposing.Token;
                builder.Properties["host.AppName"] = HttpRuntime.AppDomainAppId;
                builder.Properties["owin.Version"] = "1.0";
                _stages = BuildStages(builder, startup);
                AppDomain.CurrentDomain.DomainUnload += (sender, e) => AppDisposing.Cancel();
            }
        }

        private static Action<IAppBuilder> FindStartup()
        {
            var typeName = ConfigurationManager.AppSettings["owin:appStartup"];
            Type startupType = null;
            if (!string.IsNullOrWhiteSpace(typeName))
            {
                startupType = Type.GetType(typeName, true) ;
            }
            else
            {
                var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
                startupType = assemblies.SelectMany(a => a.GetCustomAttributes(typeof(OwinStartupAttribute), false).Cast<OwinStartupAttribute>())
                    .Select(a => a.StartupType).FirstOrDefault()
                    ?? assemblies.Select(a => a.GetType(a.GetName().Name + ".Startup", false)).FirstOrDefault(t => t != null);
            }
            if (startupType == null)
            {
                return null;
            }
            var configuration = startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                ?? throw new MissingMethodException(startupType.FullName, "Configuration");
            var instance = configuration.IsStatic ? null : Activator.CreateInstance(startupType);
            return app => configuration.Invoke(instance, new object[] { app });
        }

        // The stages in order, each with its first middleware. Build goes from the end of the chain, so a marker met
        // there starts the stage after it and ends its own (a marker naming no earlier stage than the one after it
        // adds none); the first stage starts the chain.
        internal static List<KeyValuePair<string, AppFunc>> BuildStages(IAppBuilder builder, Action<IAppBuilder> startup)
        {
            var stages = new List<KeyValuePair<string, AppFunc>>();
            var stage = PipelineStage.PreHandlerExecute;
            builder.Properties["integratedpipeline.StageMarker"] = new Action<IAppBuilder, string>((app, name) => app.Use(new Func<AppFunc, AppFunc>(next =>
            {
                if (!Enum.TryParse(name, out PipelineStage marked) || marked >= stage)
                {
                    return next;
                }
                stages.Insert(0, new KeyValuePair<string, AppFunc>(stage.ToString(), next));
                stage = marked;
                return ReachEnd;
            })));
            startup(builder);
            builder.Use(new Func<AppFunc, AppFunc>(next => ReachEnd));
            var first = (AppFunc)builder.Build(typeof(AppFunc));
            stages.Insert(0, new KeyValuePair<string, AppFunc>(stage.ToString(), first));
            return stages;
        }

        private static async Task RunPipeline(HttpApplication application, AppFunc stage)
        {
            var httpContext = application.Context;
            var environment = GetOrCreateEnvironment(httpContext);
            var reachedEnd = false;
            environment[EndMarkerKey] = new Action(() => reachedEnd = true);
            await stage(environment);
            if (environment.TryGetValue("server.User", out var user) && user is IPrincipal principal && principal != httpContext.User)
            {
                httpContext.User = principal;
                Thread.CurrentPrincipal = principal;
            }
            if (environment.TryGetValue("owin.ResponseStatusCode", out var code) && code is int statusCode)
            {
                httpContext.Response.StatusCode = statusCode;
            }
            if (!reachedEnd)
            {
                application.CompleteRequest();
            }
        }

        private const string EndMarkerKey = "Microsoft.Owin.Host.SystemWeb.ReachedEnd";

        internal static IDictionary<string, object> GetOrCreateEnvironment(HttpContext httpContext)
        {
            if (httpContext.Items[EnvironmentKey] is IDictionary<string, object> existing)
            {
                return existing;
            }
            var request = httpContext.Request;
            var response = httpContext.Response;
            var pathBase = request.ApplicationPath == "/" ? string.Empty : request.ApplicationPath;
            var path = request.AppRelativeCurrentExecutionFilePath.Substring(1) + request.PathInfo;
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestPathBase"] = pathBase,
                ["owin.RequestPath"] = path,
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestProtocol"] = request.ServerVariables["SERVER_PROTOCOL"],
                ["owin.RequestHeaders"] = new NameValueHeaders(request.Headers),
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new NameValueHeaders(response.Headers, response),
                ["owin.ResponseBody"] = response.OutputStream,
                // Mono's System.Web has no HttpResponse.ClientDisconnectedToken: the call is never cancelled.
                ["owin.CallCancelled"] = CancellationToken.None,
                ["server.User"] = httpContext.User,
                ["server.OnSendingHeaders"] = new Action<Action<object>, object>((callback, state) => SendingHeaders(httpContext).Add(() => callback(state))),
                ["System.Web.HttpContextBase"] = new HttpContextWrapper(httpContext),
            };
            httpContext.Items[EnvironmentKey] = environment;
            return environment;
        }

        private const string SendingHeadersKey = "Microsoft.Owin.Host.SystemWeb.OnSendingHeaders";

        private static List<Action> SendingHeaders(HttpContext httpContext)
        {
            if (!(httpContext.Items[SendingHeadersKey] is List<Action> callbacks))
            {
                callbacks = new List<Action>();
                httpContext.Items[SendingHeadersKey] = callbacks;
            }
            return callbacks;
        }

        // Runs the callbacks last registered first (as Katana does), with the handler's status code in the environment.
        private static void RunSendingHeaders(HttpContext httpContext)
        {
            if (!(httpContext.Items[SendingHeadersKey] is List<Action> callbacks) || !(httpContext.Items[EnvironmentKey] is IDictionary<string, object> environment))
            {
                return;
            }
            httpContext.Items.Remove(SendingHeadersKey);
            environment["owin.ResponseStatusCode"] = httpContext.Response.StatusCode;
            for (var i = callbacks.Count - 1; i >= 0; i--)
            {
                callbacks[i]();
            }
            if (environment["owin.ResponseStatusCode"] is int statusCode && statusCode != httpContext.Response.StatusCode)
            {
                httpContext.Response.StatusCode = statusCode;
            }
        }

        // The end of a stage tells the module the request goes on into System.Web.
        internal static Task ReachEnd(IDictionary<string, object> environment)
        {
            if (environment.TryGetValue(EndMarkerKey, out var marker) && marker is Action action)
            {
                action();
            }
            return Task.FromResult<object>(null);
        }
    }
}
