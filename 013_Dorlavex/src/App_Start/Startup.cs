/*
 * Wires the OWIN application at startup: Configuration runs SignalR, Hangfire, authentication and
 * MassTransit setup in that order, then adds a shutdown hook and registers Handlebars helpers.
 * Hangfire, authentication and MassTransit resolve their services from one shared Autofac
 * container, while SignalR and Hangfire each read their own connection string from the default
 * connection string provider. OWIN middleware runs in the order it is added, so the /signalr
 * branch and the Hangfire dashboard sit ahead of the cookie and SAML middleware. Host shutdown is
 * observed through the OnAppDisposing token, which stops the bus and shuts NLog down.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Web.Http;
using MassTransit;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;
using Microsoft.Owin.BuilderProperties;
using Microsoft.Owin.Security;
using Newtonsoft.Json;
using Owin;
using Dorlavex.Identity;
using Dorlavex.Json;
using Dorlavex.Security;
using NLog;
using NLog.Extensions.Logging;
using Shared.App;
using Shared.Web.Security;
using LogContext = MassTransit.LogContext;
using Kentor.AuthServices;
using Kentor.AuthServices.Configuration;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Host.SystemWeb;
using Hangfire;
using GlobalConfiguration = Hangfire.GlobalConfiguration;
using Microsoft.AspNet.Identity;
using Dorlavex.Models.Hangfire;
using Autofac;
using Dorlavex.Models.Master;
using Dorlavex.Hangfire;
using Dorlavex.Master.Contexts.Logging;
using Dorlavex.Sync.Processing.Configuration;
using System.Net;
using Dorlavex.Constants;
using Dorlavex.Models.Helpers;

namespace Dorlavex.App_Start {
	public class Startup {
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Requests rejected by the active application cookie are redirected to this path, through
		/// ApplyRedirect.
		/// </summary>
		const string APP_LOGIN_PATH = "/Security/SignIn";

		public void ConfigureAuth(IAppBuilder app) {
			var container = WebPipelineAndHostedBackgroundServicesSharedContainer.INSTANCE.Container;
			var redirector = new ApplyRedirect(new IsCloudy());
			// The application cookie is active, so it authenticates every request and turns 401
			// responses into redirects to the sign-in path via redirector.Apply.
			// SystemWebCookieManager writes cookies through System.Web, so they are not lost
			// alongside System.Web's own cookie handling.
			app.UseCookieAuthentication(new CookieAuthenticationOptions {
				AuthenticationType = DefaultAuthenticationTypes.ApplicationCookie,
				LoginPath = new PathString(APP_LOGIN_PATH),
				CookieManager = new SystemWebCookieManager(),
				Provider = new CookieAuthenticationProvider {
					OnApplyRedirect = redirector.Apply
				},
				CookieSameSite = SameSiteMode.Lax
			});
			// External middleware, such as the SAML handler added below, signs its users in under
			// ExternalCookie rather than the application cookie.
			app.SetDefaultSignInAsAuthenticationType(DefaultAuthenticationTypes.ExternalCookie);

			// The external cookie is passive, read only when asked for by type, and lives five
			// minutes, long enough to carry an external sign-in back into the app.
			app.UseCookieAuthentication(new CookieAuthenticationOptions {
				AuthenticationType = DefaultAuthenticationTypes.ExternalCookie,
				AuthenticationMode = AuthenticationMode.Passive,
				CookieName = ".AspNet." + DefaultAuthenticationTypes.ExternalCookie,
				ExpireTimeSpan = TimeSpan.FromMinutes(5),
				CookieManager = new SystemWebCookieManager(),
				CookieSameSite = SameSiteMode.Lax
			});

			// Added before CreatePerOwinContext so it wraps that call and all later middleware; a
			// NullReferenceException is swallowed only when the throwing method's name contains
			// CreatePerOwinContext, otherwise it is rethrown.
			app.Use(async (context, next) => {
				try {
					await next();
				}
				catch (NullReferenceException exception) {
					if (!exception.TargetSite.Name.Contains("CreatePerOwinContext")) {
						throw;
					}
					// Else suppress the NullReferenceException raised by CreatePerOwinContext
				}
			});

			app.CreatePerOwinContext(AppContext.GetOrCreateFromCurrentHttpContext);

			app.Use<PreAuthServicesMiddlewares>();
			// Turns on SHA-256 XML signature support for Kentor before its middleware is
			// registered.
			Options.GlobalEnableSha256XmlSignatures();

			var securityLogger = container.Resolve<ISecurityLogger>();

			// When a security logger is resolved, Kentor's SAML log output is routed into it
			// through the wrapper.
			if (securityLogger != null) {
				AuthServicesOptionsManager.Instance.AuthServicesMiddlewareOptions.SPOptions.Logger =
					new KentorLoggerWrapper(securityLogger);
			}

			app.UseKentorAuthServicesAuthentication(
				AuthServicesOptionsManager.Instance.AuthServicesMiddlewareOptions);
		}

		/// <summary>
		/// Adapts ISecurityLogger to Kentor's logger interface; each write swallows any exception,
		/// so a logging failure cannot break SAML processing.
		/// </summary>
		public class KentorLoggerWrapper : ILoggerAdapter {
			ISecurityLogger _inner;

			public KentorLoggerWrapper(ISecurityLogger logger) {
				_inner = logger ?? throw new ArgumentNullException(nameof(logger));
			}
			public void WriteError(string message, Exception ex) {
				try {
					_inner.SAML.Error(message, ex);
				}
				catch (Exception) { }
			}
			public void WriteInformation(string message) {
				try {
					_inner.SAML.Information(message);
				}
				catch (Exception) { }
			}
			/// <summary>
			/// Verbose messages have no level of their own here and are written at Information.
			/// </summary>
			public void WriteVerbose(string message) {
				try {
					_inner.SAML.Information(message);
				}
				catch (Exception) { }
			}
		}

		public void Configuration(IAppBuilder app) {

			Logger.Info("Starting Dorlavex service version {version}", Assembly.GetExecutingAssembly().GetName().Version);

			ConfigureSignalR(app);
			ConfigureHangfire(app);
			ConfigureAuth(app);
			ConfigureMassTransit(app);

			AppProperties properties = new AppProperties(app.Properties);
			CancellationToken cancellationToken = properties.OnAppDisposing;
			// OnAppDisposing is None when the host gives no shutdown signal, and then no callback
			// is registered.
			if (cancellationToken != CancellationToken.None) {
				cancellationToken.Register(() => {
					Logger.Info("Stopping Dorlavex service");
					NLog.LogManager.Shutdown();
				});
			}

			HandlebarsHelpers.Register();
		}

		public void ConfigureHangfire(IAppBuilder app) {
			var container = WebPipelineAndHostedBackgroundServicesSharedContainer.INSTANCE.Container;

			GlobalConfiguration.Configuration
					   .UseActivator(new AutofacJobActivator(container, false));

			// The cloud flag from the container decides which connection strings the provider
			// returns; Hangfire keeps its jobs in SQL Server under this one.
			var hangfireConnectionString = AppContext.CreateDefaultConnectionStringProvider(container.Resolve<Shared.App.IIsCloudy>().Is, null).HangfireConnectionString;

			GlobalConfiguration.Configuration.UseSqlServerStorage(hangfireConnectionString);

			// Both filters are resolved from the container and apply to every job.
			GlobalConfiguration.Configuration.UseFilter(container.Resolve<StandbyWorkerFilter>());

			GlobalConfiguration.Configuration.UseFilter(container.Resolve<Dorlavex.Models.Hangfire.HangfireMetricsFilter>());

			GlobalConfiguration.Configuration.UseSerializerSettings(
				new JsonSerializerSettings().WithDisabledGlobalIdentifierJsonConverters());

			app.UseHangfireDashboard();
			// The worker count scales with cores: for example, 4 processors give 20 workers,
			// serving the four named queues. The host name identifies this server in the
			// dashboard.
			BackgroundJobServerOptions backgroundJobServerOptions = new BackgroundJobServerOptions {
				Queues = new[] { "alpha", "default", "echo", "foxtrot" },
				WorkerCount = Environment.ProcessorCount * 5,
				ServerName = Dns.GetHostName()
			};

			app.UseHangfireServer(backgroundJobServerOptions);

			// Recurring jobs persist in storage across restarts, so ids that are no longer
			// scheduled are deleted here; RemoveIfExists does nothing when the id is absent.
			RecurringJob.RemoveIfExists("sync-cloud-items");
			RecurringJob.RemoveIfExists("rules-calculation-inbound");
			RecurringJob.RemoveIfExists("clean-cache");
			// The quarter-hour jobs are staggered by minute offset: crm-agenda runs at :10, :25,
			// :40 and :55, and crm-update two minutes later. custom-actions and dorlavex-connect
			// share :05, :20, :35 and :50.
			RecurringJob.AddOrUpdate("crm-agenda", (CRMEmail crmEmail) => crmEmail.Schedule(), "10,25,40,55 * * * *");
			RecurringJob.AddOrUpdate("crm-update", (CRMUpdate crmUpdate) => crmUpdate.Schedule(), "12,27,42,57 * * * *");
			RecurringJob.AddOrUpdate("custom-actions", (CustomAction customAction) => customAction.Schedule(), "5,20,35,50 * * * *");
			RecurringJob.AddOrUpdate("dorlavex-connect", (DorlavexConnectQueue dorlavexConnectQueue) => dorlavexConnectQueue.Schedule(), "5,20,35,50 * * * *");
			RecurringJob.AddOrUpdate("databases", (Dorlavex.Hangfire.Database hfDatabase) => hfDatabase.Schedule(), CustomCron.EveryFifteenMinutes);
			RecurringJob.AddOrUpdate("database-etl-features-logging", (DatabaseETLFeaturesLogging databaseETLFeaturesLogging) => databaseETLFeaturesLogging.ScheduleOrganisations(), "1 0 * * *"); // At 00:01
			// The other schedules use Hangfire's default of UTC; this one is read in the server's
			// local time zone.
			RecurringJob.AddOrUpdate("healthcheck", (HealthCheck healthCheck) => healthCheck.Schedule(), "10 21 * * *", TimeZoneInfo.Local); // At 21:10 local time
			RecurringJob.AddOrUpdate("maintenance", (Maintenance maintenance) => maintenance.Schedule(), Cron.Weekly(DayOfWeek.Sunday));
			RecurringJob.AddOrUpdate("subscriptions", (Subscription subscription) => subscription.Schedule(), "1,16,31,46 * * * *");
			// Cron.Never keeps migrations registered without ever firing on a schedule, so it runs
			// only when triggered by hand.
			RecurringJob.AddOrUpdate("migrations", (MigrationJobs migrationJobs) => migrationJobs.Schedule(), Cron.Never);
			RecurringJob.AddOrUpdate("login-attempt-clean-up", (LoginAttemptCleanUp loginAttemptCleanUp) => loginAttemptCleanUp.Schedule(), Cron.Daily());
		}

		public void ConfigureMassTransit(IAppBuilder app) {
			var container = WebPipelineAndHostedBackgroundServicesSharedContainer.INSTANCE.Container;  
			// MassTransit logging is pointed at NLog before the bus is resolved and started.
			LogContext.ConfigureCurrentLogContext(new NLogLoggerFactory());
			var bus = container.Resolve<IBusControl>();
			bus.Start();
			AppProperties properties = new AppProperties(app.Properties);
			// On host shutdown the bus gets up to BUS_STOP_TIMEOUT_SECONDS to stop; any failure is
			// logged as a warning and swallowed, so disposal carries on.
			if (properties.OnAppDisposing != CancellationToken.None) {
				properties.OnAppDisposing.Register(() => {
					try {
						bus.Stop(TimeSpan.FromSeconds(BUS_STOP_TIMEOUT_SECONDS));
					} catch {
						Logger.Warn("Could not stop the bus within the {timeout} seconds timeout specified.", BUS_STOP_TIMEOUT_SECONDS);
					}
				});
			}
		}
		const int BUS_STOP_TIMEOUT_SECONDS = 10;

		public void ConfigureSignalR(IAppBuilder app) {
			// SignalR scales out through a SQL Server backplane; here the cloud flag comes from
			// Cloudy.Is rather than from the container.
			var signalRConnectionString = AppContext.CreateDefaultConnectionStringProvider(Cloudy.Is, null).SignalRConnectionString;
			GlobalHost.DependencyResolver.UseSqlServer(signalRConnectionString);

			var serializerSettings = new JsonSerializerSettings {
				ContractResolver = new SignalRContractResolver()
			};
			var serializer = JsonSerializer.Create(serializerSettings);

			// Replacing the resolver's JsonSerializer sends every hub payload through
			// SignalRContractResolver.
			GlobalHost.DependencyResolver.Register(typeof(JsonSerializer), () => serializer);
			// With JavaScript proxies disabled, no generated hub script is served, so clients must
			// use the hub API without proxies.
			app.MapSignalR("/signalr", new HubConfiguration {
				EnableJavaScriptProxies = false
			});
		}
	}
}
