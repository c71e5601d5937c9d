/*
 * Hangfire jobs gather per-organisation health data and send it either to a cloud context through
 * Helper.Process* calls or, on premise, as JSON POSTs with Basic authentication to endpoints built
 * from the Service_URL setting. The data covers the account, users, databases, dashboards, three
 * days of usage logs and metrics. Schedule fans out one SendDaily job per organisation. SendDaily
 * opens a session scope for the subdomain, stops if Send_Health_Check is off, resolves the
 * contexts and then takes the cloud or on-premise branch. Build results follow a separate path:
 * EnqueueDatabaseBuild queues SendDatabaseBuild, which makes the same setting check and branch
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Web;

using Autofac;

using Hangfire;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Dorlavex.Cloud;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.Models;
using Dorlavex.Models.Hangfire.HealthCheckComponents.RequestModels;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;

using QueueAttribute = Hangfire.QueueAttribute;

namespace Dorlavex.Hangfire
{
	/// <summary>
	/// Hangfire jobs that build health-check request models and deliver them, holding only the job
	/// helper and the factory for per-subdomain session scopes.
	/// </summary>
	public class HealthCheck : Base
	{
		/// <summary>
		/// Hangfire resolves this constructor when it runs a queued job, so both dependencies must
		/// be resolvable from the job activator.
		/// </summary>
		public HealthCheck(IJobHelper jobHelper, Shared.App.Session.IExplicitSessionScopeFactory explicitSessionScopeFactory)
		{
			JobHelper = jobHelper;
			ExplicitSessionScopeFactory = explicitSessionScopeFactory;
		}
		private IJobHelper JobHelper { get; }
		private Shared.App.Session.IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

		/// <summary>
		/// Endpoints are formed by plain concatenation, so Service_URL must end with a slash:
		/// "svc/" gives "svc/HealthCheck/Metrics", while "svc" gives "svcHealthCheck/Metrics".
		/// </summary>
		internal static string MetricsEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Metrics";
		private static string AccountEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Account";
		private static string BuildEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Build";
		private static string ContactEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Contact";
		private static string DashboardEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Dashboard";
		private static string DashboardUsageEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/DashboardUsage";
		private static string DatabaseEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/Database";
		private static string DatabaseUsageEndPointUrl(string serviceURL) => serviceURL + "HealthCheck/DatabaseUsage";

		[Queue("echo")]
		public void SendDatabaseBuild(string subdomain, string databaseName, bool hasError, DateTime start, DateTime end,
			int sizeInMB, string error, bool hasDataWarnings, DateTime? firstStreamMaxDate)
		{
			// The scope is bound to the subdomain, and everything resolved from it is used only
			// inside this using block.
			using (var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex"))
			{
				var systemSettings = scope.Resolve<ISystemSettingRepository>();
				// When health checks are disabled, the job returns normally and Hangfire records
				// it as succeeded with nothing sent.
				if (!systemSettings.Send_Health_Check)
				{
					return;
				}

				var licenceSettings = scope.Resolve<ILicenceSettingContext>();
				// IIsCloudy picks the delivery path: a cloud context call, or an HTTP POST to the
				// configured service.
				if (scope.Resolve<Shared.App.IIsCloudy>().Is)
				{
					SendDatabaseBuild_Cloud(licenceSettings, databaseName, hasError, start, end, sizeInMB, error, hasDataWarnings, firstStreamMaxDate
					);
				}
				else
				{
					SendDatabaseBuild_OnPremise(
						licenceSettings, systemSettings, databaseName, hasError, start, end, sizeInMB, error, hasDataWarnings, firstStreamMaxDate
					);
				}
			}
		}

		[Queue("default")]
		public void Schedule()
		{
			try
			{
				var orgs = JobHelper.GetHangfireOrganisations();
				var random = new Random();
				foreach (var org in orgs)
				{
					// Next(30) yields 0 to 29, so each organisation's daily job starts after a
					// whole-minute delay under half an hour. One Random instance serves the whole
					// loop so that delays differ between organisations.
					var minute = random.Next(30);
					BackgroundJob.Schedule<HealthCheck>(healthCheck => healthCheck.SendDaily(org.Subdomain), TimeSpan.FromMinutes(minute));  // run over the next 30 mins
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and not rethrown, so Hangfire treats this run as
				// successful. Organisations scheduled before the failure keep their jobs.
				Models.Master.Cloudy.LogException(ex, null, "HEALTHCHECK", "Exception scheduling health check.");
			}
		}

		[Queue("echo")]
		public void SendDaily(string subdomain)
		{
			using (var scope = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex"))
			{
				// AppContext wraps the scoped session and supplies the master context. It is
				// disposed before the scope that produced its session.
				using (var appContext = new AppContext(
					scope.Resolve<Shared.App.Session.ICurrentSession>(), null, null, null, null
				))
				{
					var master = appContext.Master;

					var systemSettings = scope.Resolve<ISystemSettingRepository>();
					if (!systemSettings.Send_Health_Check)
					{
						return;
					}

					// crm stays null unless CRM is licensed. A null crm later makes
					// GetCRMCustomisationsMetrics return null, so no CRM metric is sent.
					Dorlavex.CRM.CRMContext crm = null;
					if (scope.Resolve<ILicenceSettingContext>().IsCRMEnabled)
					{
						crm = appContext.GetCRMContextWithNoInitialAuth();
					}

					var widgetContext = scope.Resolve<IWidgetContext>();
					var licenceSettings = scope.Resolve<ILicenceSettingContext>();
					var dashboardContext = scope.Resolve<IDashboardContext>();

					var isCloudy = scope.Resolve<Shared.App.IIsCloudy>();
					if (isCloudy.Is)
					{
						SendDaily_Cloud(master, isCloudy, licenceSettings, systemSettings, widgetContext, dashboardContext, crm);
					}
					else
					{
						SendDaily_OnPremise(master, isCloudy, licenceSettings, systemSettings, widgetContext, dashboardContext, crm);
					}
				}
			}
		}

		/// <summary>
		/// Account data is produced by a separate handler. IsMT mirrors the cloud flag, and this
		/// method does not call PrepareHealthCheckRequest itself.
		/// </summary>
		private static AccountRequestModel CreateAccountRequestModel(
			MasterContext master, Shared.App.IIsCloudy isCloudy,
			ILicenceSettingContext licenceSettings,
			ISystemSettingRepository systemSettings)
		{
			var request = new CreateAccountRequestModel();

			return request.Handle(new CreateAccountRequestModelQuery
			{
				MasterContext = master,
				LicenceSettings = licenceSettings,
				SystemSettings = systemSettings,
				IsMT = isCloudy.Is
			});
		}

		private static BuildRequestModel CreateBuildRequestModel(
			ILicenceSettingContext licenceSettings,
			string databaseName, bool hasError, DateTime start, DateTime end, int sizeInMB, string error, bool hasDataWarnings, DateTime? firstStreamMaxDate
			)
		{
			// Time is the elapsed whole minutes, truncated by the cast: a start of 10:00:00 and an
			// end of 10:45:50 give 45.83, which becomes 45. An end before the start gives a
			// negative value.
			var request = new BuildRequestModel
			{
				DatabaseName = databaseName,
				HasError = hasError,
				Start = start,
				End = end,
				Time = (int)end.Subtract(start).TotalMinutes,
				Size = sizeInMB,
				Error = error,
				HasDataWarnings = hasDataWarnings,
				FirstStreamMaxDate = firstStreamMaxDate
			};

			PrepareHealthCheckRequest(licenceSettings, request);

			return request;
		}

		private static ContactRequestModel CreateContactRequestModel(MasterContext master, ILicenceSettingContext licenceSettings)
		{
			var request = new ContactRequestModel { Users = new List<ContactModel>() };
			PrepareHealthCheckRequest(licenceSettings, request);

			foreach (var user in master.Users.GetAll())
			{
				// Users without a profile report an empty string. Profiles flagged IsUserProfile
				// report "User Specific" in place of their name.
				var profile = "";
				if (user.ProfileID.HasValue)
				{
					var p = master.Profiles.GetByID(user.ProfileID.Value);
					profile = p.IsUserProfile
						? "User Specific"
						: p.Name;
				}

				request.Users.Add(new ContactModel
				{
					OrgUserID = user.ID,
					Language = user.Language,
					Profile = profile,
					Timezone = user.Timezone,
					DorlavexLicence = user.DorlavexLicence,
					CRMLicence = user.CRMLicence,
					RebatesLicence = user.RebatesLicence,
					NotifyBuildFailures = user.NotifyBuildFailures,
					NotifySyncFailures = user.NotifySyncFailures
				});
			}

			return request;
		}

		private static DashboardRequestModel CreateDashboardRequestModel(
			MasterContext master, ILicenceSettingContext licenceSettings, IDashboardContext dashboardContext
			)
		{
			var generator = new DashboardRequestGenerator(master, licenceSettings, dashboardContext);
			return generator.Generate();
		}

		private static DashboardUsageRequestModel CreateDashboardUsageRequestModel(MasterContext master, ILicenceSettingContext licenceSettings)
		{
			var request = new DashboardUsageRequestModel { Usage = new List<DashboardUsageModel>() };
			PrepareHealthCheckRequest(licenceSettings, request);

			// Get the last used dashboard data for the last three days and report on it
			var start = DateTime.UtcNow.AddDays(-3);

			// Each activity entry must carry DashboardID and Count. Calling .Value on a missing
			// one throws and aborts the whole daily job, unlike the database usage path, which
			// turns a missing Count into 0.
			foreach (var log in master.LogActivity.GetAllAfterDate(start, Dorlavex.Master.Contexts.LogActivityContext.ActivityType.Dashboard))
			{
				// The dashboard is looked up per log entry, so repeated entries for one dashboard
				// cause repeated lookups.
				var dashboard = master.Dashboards.GetByID(log.DashboardID.Value, true, true);
				var usage = new DashboardUsageModel
				{
					DashboardID = dashboard.ID,
					DashboardName = dashboard.Name,
					Count = log.Count.Value,
					Moment = log.Date
				};
				if (log.UserID.HasValue)
				{
					usage.OrgUserID = log.UserID.Value;
				}

				request.Usage.Add(usage);
			}

			return request;
		}

		private static DatabaseRequestModel CreateDatabaseRequestModel(MasterContext master, ILicenceSettingContext licenceSettings)
		{
			var request = new DatabaseRequestModel { Databases = new List<DatabaseModel>() };
			PrepareHealthCheckRequest(licenceSettings, request);

			foreach (var database in master.DatabaseRepository.GetAll_Mini(true))
			{
				var metadata = master.DatabaseMetadataProvider.GetMetadata(database.ID);
				var setting = master.Databases.GetSettings(database.ID);
				// IsVacuum is the negation of IsDesigned. The fields set here are filled for every
				// database, available or not.
				var m = new DatabaseModel
				{
					Name = database.Name,
					IsAvailable = metadata.IsAvailable,
					IsVacuum = !metadata.IsDesigned,
					LastBuilt = metadata.LastBuilt,
					Title = database.Title,
					Version = metadata.Version,
					SwapMethod = GetSwapMethod(setting)
				};
				// Dates, size, transaction count and types are filled only for available
				// databases. Otherwise they keep their model defaults.
				if (metadata.IsAvailable)
				{
					m.FirstStreamMaxDate = metadata.FirstStreamMaxDate;
					m.MaxDate = metadata.MaxDate;
					m.MinDate = metadata.MinDate;
					m.Size = master.Databases.GetSize(database.Name);
					// Transaction counts are summed across all streams, and a database with no
					// streams reports 0.
					m.TransactionCount = metadata.Streams.Select(s => s.TransactionCount).Sum();
					m.DatabaseType = metadata.DatabaseType;
					m.IndexType = metadata.IndexType;
				}

				request.Databases.Add(m);
			}

			return request;
		}

		private static DatabaseUsageRequestModel CreateDatabaseUsageRequestModel(MasterContext master, ILicenceSettingContext licenceSettings)
		{
			var request = new DatabaseUsageRequestModel { Usage = new List<DatabaseUsageModel>() };
			PrepareHealthCheckRequest(licenceSettings, request);

			// Get the last used database data for the last three days and report on it
			var start = DateTime.UtcNow.AddDays(-3);

			foreach (var log in master.LogActivity.GetAllAfterDate(start, Dorlavex.Master.Contexts.LogActivityContext.ActivityType.Database))
			{
				// Each entry must carry DatabaseID, whereas a missing Count becomes 0 through
				// GetValueOrDefault.
				var db = master.DatabaseRepository.GetByID(log.DatabaseID.Value);
				var usage = new DatabaseUsageModel
				{
					Count = log.Count.GetValueOrDefault(),
					DatabaseName = db.Name,
					GeocodeCount = log.GeocodeCount,
					MapCount = log.MapCount,
					Moment = log.Date
				};
				if (log.UserID.HasValue)
				{
					usage.OrgUserID = log.UserID.Value;
				}

				request.Usage.Add(usage);
			}

			return request;
		}

		/// <summary>
		/// Maps the AB swap flag to the label sent to the service; any other setting is reported as
		/// "Default".
		/// </summary>
		private static string GetSwapMethod(Dorlavex.Master.Models.DatabaseSetting settings)
		{
			if (settings.UseABSwapMethod)
			{
				return "ABSwap";
			}

			return "Default";
		}

		/// <summary>
		/// Every request model except the account and dashboard ones passes through here before
		/// items are added. A new preparer is built on each call and fills the IAccountSpecific
		/// fields from the licence settings.
		/// </summary>
		private static void PrepareHealthCheckRequest(ILicenceSettingContext licenceSettings, IAccountSpecific request)
		{
			var preparer = new PrepareHealthCheckRequest(licenceSettings);
			preparer.PrepareRequest(request);
		}

		/// <summary>
		/// The metrics list holds zero to three entries, because each generator may return null and
		/// null results are skipped. The order is CRM customisations, then dashboards, then sync
		/// sources.
		/// </summary>
		private MetricsRequestModel CreateMetricsRequestModel(MasterContext master, ILicenceSettingContext licenceSettings, IWidgetContext widgetContext, Dorlavex.CRM.CRMContext crmContext)
		{
			var request = new MetricsRequestModel { Metrics = new List<MetricModel>() };
			PrepareHealthCheckRequest(licenceSettings, request);

			var customisations = GetCRMCustomisationsMetrics(crmContext);
			if (customisations != null)
			{
				request.Metrics.Add(customisations);
			}

			var dashboards = GetDashboardMetrics(widgetContext, master);
			if (dashboards != null)
			{
				request.Metrics.Add(dashboards);
			}

			var syncSources = GetSyncSourcesMetrics(master);
			if (syncSources != null)
			{
				request.Metrics.Add(syncSources);
			}

			return request;
		}

		private static MetricModel GetCRMCustomisationsMetrics(Dorlavex.CRM.CRMContext crmContext)
		{
			if (crmContext == null)
			{
				return null;
			}

			// Moment is today's UTC date at midnight, so all CRM metrics taken on one day share a
			// timestamp.
			var moment = DateTime.UtcNow.Date;
			var customisationsCount = crmContext.Customisations.GetCount();

			return new MetricModel
			{
				Count = customisationsCount,
				Group = null,
				Detail = null,
				Name = "Count of Customisations",
				Moment = moment,
				Product = "CRM"
			};
		}

		private static MetricModel GetDashboardMetrics(IWidgetContext widgetContext, MasterContext master)
		{
			// A null master yields no dashboard metric rather than an exception.
			if (master == null)
			{
				return null;
			}

			var generator = new DashboardMetricsGenerator(master.Lines, widgetContext);
			return generator.Generate();
		}

		private static MetricModel GetSyncSourcesMetrics(MasterContext master)
		{
			if (master == null)
			{
				return null;
			}

			var generator = new SyncSourcesMetricsGenerator(master.Sources, master.Items);

			return generator.Generate();
		}

		/// <summary>
		/// Hangfire serialises these arguments into the job, and SendDatabaseBuild then runs later
		/// on the "echo" queue, within the subdomain's own scope.
		/// </summary>
		public static void EnqueueDatabaseBuild(string subdomain, string databaseName, bool hasError, DateTime start, DateTime end,
			int sizeInMB, string error, bool hasDataWarnings, DateTime? firstStreamMaxDate)
		{
			BackgroundJob.Enqueue<HealthCheck>(healthCheck =>healthCheck.SendDatabaseBuild(subdomain, databaseName, hasError,
				start, end, sizeInMB, error, hasDataWarnings, firstStreamMaxDate)
			);
		}

		/// <summary>
		/// The cloud context is created and disposed for this single build report.
		/// </summary>
		public static void SendDatabaseBuild_Cloud(ILicenceSettingContext licenceSettings, string databaseName, bool hasError, DateTime start, DateTime end, int sizeInMB, string error, bool hasDataWarnings, DateTime? firstStreamMaxDate)
		{
			using (var cloud = Models.Master.Cloudy.GetCloudContext())
			{
				Helper.ProcessBuildRequest(cloud, CreateBuildRequestModel(licenceSettings, databaseName, hasError, start, end, sizeInMB, error, hasDataWarnings, firstStreamMaxDate));
			}
		}
		public static void SendDatabaseBuild_OnPremise(ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings,
			string databaseName, bool hasError, DateTime start, DateTime end, int size, string error, bool hasDataWarnings, DateTime? firstStreamMaxDate)
		{
			// The response is deserialised as JsonResult, and the result is discarded. Only an
			// exception signals failure.
			SendJsonPost<System.Web.Mvc.JsonResult>(
				CreateBuildRequestModel(licenceSettings, databaseName, hasError, start, end, size, error, hasDataWarnings, firstStreamMaxDate),
				BuildEndPointUrl(systemSettings.Service_URL), "Health-Check", "<health-check-password>");
		}

		/// <summary>
		/// The body is written before the try block, so failures while connecting or writing
		/// propagate unwrapped. Failures in GetResponse are wrapped, including the WebException
		/// HttpWebRequest raises for error status codes, as are failures in deserialisation.
		/// </summary>
		public static ResultType SendJsonPost<ResultType>(object data, string url, string username, string password)
		{
			var requestBody = JsonConvert.SerializeObject(data);
			var request = CreateRequest(url, username, password);

			using (var writer = new StreamWriter(request.GetRequestStream()))
			{
				writer.Write(requestBody);
			}

			try
			{
				var httpResponse = (HttpWebResponse)request.GetResponse();
				// A default is set first because the value is assigned inside the reader's using
				// block.
				var result = default(ResultType);

				using (var reader = new StreamReader(httpResponse.GetResponseStream()))
				{
					result = JsonConvert.DeserializeObject<ResultType>(reader.ReadToEnd());
				}

				return result;
			}
			catch (Exception e)
			{
				throw new Exception("Request to service returned unexpected result.", e);
			}
		}

		/// <summary>
		/// The branch here depends on the static Cloudy.Is flag, not on a scope-resolved IIsCloudy
		/// like the other senders.
		/// </summary>
		public static void SendMetric(MetricsRequestModel metricsRequest, string serviceUrl)
		{
			if (Models.Master.Cloudy.Is)
			{
				using (var cloud = Models.Master.Cloudy.GetCloudContext())
				{
					Helper.ProcessMetricsRequest(cloud, metricsRequest);
				}
			}
			else
			{
				SendJsonPost<System.Web.Mvc.JsonResult>(metricsRequest, MetricsEndPointUrl(serviceUrl), "Health-Check", "<health-check-password>");
			}
		}

		private static WebRequest CreateRequest(string url, string username, string password)
		{
			// Basic authentication encodes "username:password" as UTF-8 and then Base64, so "a:b"
			// becomes "YTpi".
			var creds = username + ":" + password;

			var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(creds));

			// The cast succeeds only for http and https URLs. Any other scheme makes
			// WebRequest.Create return another type, and the cast throws InvalidCastException.
			var request = (HttpWebRequest) WebRequest.Create(url);
			request.ContentType = "application/json";
			request.Headers.Add("Authorization", "Basic " + encodedCredentials);
			request.Method = "POST";

			return request;
		}

		private void SendDaily_Cloud(MasterContext master, Shared.App.IIsCloudy isCloudy,
			ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings, IWidgetContext widgetContext, IDashboardContext dashboardContext, Dorlavex.CRM.CRMContext crm)
		{
			// The seven requests share one cloud context and run in a fixed order. An exception in
			// one skips the rest, and the context is still disposed.
			using (var cloud = Models.Master.Cloudy.GetCloudContext())
			{
				Helper.ProcessAccountRequest(cloud, CreateAccountRequestModel(master, isCloudy, licenceSettings, systemSettings));
				Helper.ProcessContactRequest(cloud, CreateContactRequestModel(master, licenceSettings));
				Helper.ProcessDatabaseRequest(cloud, CreateDatabaseRequestModel(master, licenceSettings));
				Helper.ProcessDashboardRequest(cloud, CreateDashboardRequestModel(master, licenceSettings, dashboardContext));
				Helper.ProcessDatabaseUsageRequest(cloud, CreateDatabaseUsageRequestModel(master, licenceSettings));
				Helper.ProcessDashboardUsageRequest(cloud, CreateDashboardUsageRequestModel(master, licenceSettings));
				Helper.ProcessMetricsRequest(cloud, CreateMetricsRequestModel(master, licenceSettings, widgetContext, crm));
			}
		}

		private void SendDaily_OnPremise(MasterContext master, Shared.App.IIsCloudy isCloudy,
			ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings, IWidgetContext widgetContext, IDashboardContext dashboardContext, Dorlavex.CRM.CRMContext crm)
		{
			// The seven POSTs are sequential and synchronous. A failed call throws, leaves the
			// later reports unsent and fails the Hangfire job, and requests already sent are not
			// undone.
			var url = systemSettings.Service_URL;
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateAccountRequestModel(master, isCloudy, licenceSettings, systemSettings), AccountEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateContactRequestModel(master, licenceSettings), ContactEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateDatabaseRequestModel(master, licenceSettings), DatabaseEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateDashboardRequestModel(master, licenceSettings, dashboardContext), DashboardEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateDatabaseUsageRequestModel(master, licenceSettings), DatabaseUsageEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateDashboardUsageRequestModel(master, licenceSettings), DashboardUsageEndPointUrl(url), "Health-Check", "<health-check-password>");
			SendJsonPost<System.Web.Mvc.JsonResult>(CreateMetricsRequestModel(master, licenceSettings, widgetContext, crm), MetricsEndPointUrl(url), "Health-Check", "<health-check-password>");
		}
	}
}
