/*
 * Builds and owns one application context per web request or background task. It validates the
 * session's subdomain, picks a connection-string provider, loads the organisation, and then
 * exposes the master, CRM, rebates, cache and cloud contexts, most of them created lazily on first
 * use. Web code reaches it through GetOrCreateFromHttpContext, which stores one instance in the
 * OWIN context and moves its disposal to a proxy kept in HttpContext.Items until
 * DisposeAtRequestEnd runs. Settings, feature checks, file locations and logo lookups all read
 * through the Master context. RunActionInTask copies the user, subdomain and cache contents onto a
 * fresh context that runs on a background task.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Hangfire;
using Microsoft.AspNet.Identity.Owin;
using Dorlavex.Branding;
using Dorlavex.CRM;
using Dorlavex.CRM.Models;
using Dorlavex.Models.Master;
using Dorlavex.Rebates;
using Shared.App;
using Shared.App.Session;
using static Shared.Cache.CacheCore;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Web.App.Session;
using Shared.Web.Infrastructure;
using Shared.Web.Utilities;
using Dorlavex.Cache;
using Dorlavex.Cloud;
using Dorlavex.App;
using Dorlavex.FS;
using Dorlavex.Master;
using Dorlavex.SharedModels;
using MasterUser = Dorlavex.Master.Models.User;
using MasterSession = Dorlavex.Master.Models.Session;
using Dorlavex.Master.Entities;
using Dorlavex.Hangfire;
using Shared.EventBus;
using Dorlavex.Sync.Entities;
using Dorlavex.App_Start;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Hangfire;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Dorlavex.Models.Hangfire.Context;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Repositories;
using Shared.Helpers.FileSystem;
using Shared.Web.Security;
using OpenTelemetry.Trace;

#nullable enable
namespace Dorlavex
{
    /// <summary>
    /// Implements IAppContext for callers that use the interface, and IDisposable so the
    /// per-request or per-task contexts it created can be released together.
    /// </summary>
    public class AppContext : IAppContext, IDisposable
    {
		// no DI yet, so create metrics logger here
        public static Dorlavex.InternalAnalytics.Logs.MetricsLogger MetricsLogger = new Dorlavex.InternalAnalytics.Logs.MetricsLogger(typeof(AppContext).FullName);

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tag pair attached to every job counter and histogram record written by RunActionInTask,
        /// so these task-based jobs can be told apart from other job types in metrics.
        /// </summary>
        private static readonly KeyValuePair<string, object?> tpljobTag = new(Shared.Logging.Instrumentation.Metrics.JobTypeKey, Shared.Logging.Instrumentation.Metrics.JobTypeTpl);

        /// <summary>
        /// Backing field for Events, created on first access rather than in the constructor.
        /// </summary>
        private Dorlavex.App.Events? events;
        /// <summary>
        /// Set once the disposal body has run, so a second dispose call does nothing.
        /// </summary>
        private bool disposedValue;

        #region Constructors

        /// <summary>
        /// Builds the session description from the request. Two separate HttpContextAccessor
        /// wrappers are created over the same request, one for the subdomain and one for the
        /// username. Guid.Parse throws if Session.SessionID is not GUID text, and a request without
        /// session state fails here too. CreateFromHttpContext turns both of these into a null
        /// result.
        /// </summary>
        public AppContext(HttpContextBase httpContext, IConnectionStringProvider connectionStringProvider = null, IMasterEntities masterEntities = null, ISyncEntities syncEntities = null)
            : this(
                currentSession: new CurrentSession(
                    subdomainProvider: new HttpContextSubdomainProvider(
                        httpContextAccessor: new Shared.Web.App.HttpContextAccessor(httpContext),
                        isCloudy: new IsCloudy()
                    ),
                    usernameProvider: new HttpContextUsernameProvider(
                        httpContextAccessor: new Shared.Web.App.HttpContextAccessor(httpContext)
                    ),
                    sessionId: Guid.Parse(httpContext.Session.SessionID)
                ),
                connectionStringProvider: connectionStringProvider,
                masterEntities: masterEntities,
                syncEntities: syncEntities
            )
        {
        }

		/// <summary>
		/// True until CreateDisposeProxy hands disposal to the request-end proxy. After that, only
		/// a forced dispose from the proxy tears the instance down.
		/// </summary>
		private bool disposeEnabled = true;
		/// <summary>
		/// The order of these steps matters. The subdomain must exist before the default
		/// connection-string provider is chosen, the provider before the organisation is fetched,
		/// and the organisation and lazy contexts before the services below, which read Master.
		/// Because of that last step, the Master context is built during construction and not on
		/// first use. A subdomain that fails cloud validation throws before anything else is
		/// created.
		/// </summary>
		public AppContext(ICurrentSession currentSession, IConnectionStringProvider connectionStringProvider = null, IOrganisation organisation = null, IMasterEntities masterEntities = null, ISyncEntities syncEntities = null)
        {
            // Both constructors expect the session id as GUID text; anything else throws a
            // FormatException here.
            SessionID = Guid.Parse(currentSession.SessionID);
            Username = currentSession.Username;
            SetSubdomain(currentSession.Subdomain);
            ConnectionStringProvider = connectionStringProvider ?? CreateDefaultConnectionStringProvider();
            // A supplied organisation skips the database lookup entirely, which lets callers that
            // already hold one avoid the extra connection.
            Organisation = organisation ?? FetchOrganisation(ConnectionStringProvider, Subdomain);
            InitialiseLazyContexts(Username, masterEntities, syncEntities);
            InitialiseLazyCloud();
            InitialiseFinancialStatementsAndAuthorisationServices();

            // define lazy things with small scope last so the thing that defines MasterContext.LazyRestrictions is declared already
            LazyAppSettings = new Lazy<AppSettings>(() => new AppSettings(this));
        }

        #endregion

        #region Properties

        #region Context Properties

        public Cache.Cache Cache => LazyCache.Value;

        /// <summary>
        /// Off the cloud this returns null without touching LazyCloud, so callers must null-check
        /// it there.
        /// </summary>
        public CloudContext CloudContext => IsOnCloud ? LazyCloud.Value : null;

        public CRMContext CRM => LazyCRM.Value;

        /// <summary>
        /// Created on first access. The Master context factory reads Events.EventBus, so building
        /// Master also builds Events.
        /// </summary>
        public Dorlavex.App.Events Events => events ??= new Dorlavex.App.Events(this, ConnectionStringProvider);

        /// <summary>
        /// Assigned only by InitialiseFinancialStatementsAndAuthorisationServices during
        /// construction.
        /// </summary>
        public FSAuthorisationService FSAuthorisationService { get; private set; }

        public MasterContext Master => LazyMaster.Value;

        public RebatesContext Rebates => LazyRebates.Value;

        public StatementsService StatementsService { get; private set; }
        public BudgetMappingsService BudgetMappingsService { get; private set; }

        /// <summary>
        /// The subdomain of the connected organisation. Null when IsOnCloud is false; otherwise
        /// set from the current session by the SetSubdomain call.
        /// </summary>
        public Subdomain Subdomain { get; private set; }

        /// <summary>
        /// NLog scope that carries the subdomain on log entries while this context lives; it is
        /// disposed in DisposeInternal.
        /// </summary>
        public IDisposable SubdomainLoggingScope { get; private set; }
		public string Username { get; }

        #endregion

        /// <summary>
        /// Read from configuration on each access, with no caching.
        /// </summary>
        public string HeapAnalyticsId => ConfigurationManager.AppSettings["HeapAnalyticsId"];

        public IOrganisation Organisation { get; }
        /// <summary>
        /// Forwarded from Master, so reading it builds the Master context if that has not happened
        /// yet.
        /// </summary>
        public IGlobalIdentifierLookup GlobalIdentifierLookup => Master.GlobalIdentifierLookup;
        private Guid SessionID { get; set; }
        /// <summary>
        /// Chosen once in the constructor. The Get*ConnectionString methods cast it to
        /// IConnectionStrings for the database-specific strings.
        /// </summary>
        internal IConnectionStringProvider ConnectionStringProvider { get; }

        /// <summary>
        /// Each Lazy is assigned in InitialiseLazyContexts or InitialiseLazyCloud before any
        /// property that reads it can run.
        /// </summary>
        private Lazy<Cache.Cache> LazyCache { get; set; }
        private Lazy<CloudContext> LazyCloud { get; set; }
        private Lazy<CRMContext> LazyCRM { get; set; }
        private Lazy<MasterContext> LazyMaster { get; set; }
        private Lazy<RebatesContext> LazyRebates { get; set; }

        #endregion

        #region Static Creator Methods

        /// <summary>
        /// Swallows any construction failure, such as a missing session, a non-GUID session id or
        /// an invalid cloud subdomain, and returns null instead.
        /// </summary>
        private static AppContext CreateFromHttpContext(HttpContextBase context)
        {
            if (context == null) return null;
            try
            {
                return new AppContext(context);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// On the cloud, the organisation record for the subdomain supplies the connection strings;
        /// otherwise they come from the application's configuration file.
        /// </summary>
        public static IConnectionStringProvider CreateDefaultConnectionStringProvider(bool isCloud, string subdomain)
        {
            return isCloud
                ? new CloudConnectionStringProvider(Cloudy.GetOrganisation(subdomain))
                : new WebConfigConnectionStringProvider() as IConnectionStringProvider;
        }

        /// <summary>
        /// Depends on Subdomain, so it may only run after SetSubdomain.
        /// </summary>
        private IConnectionStringProvider CreateDefaultConnectionStringProvider()
        {
            return CreateDefaultConnectionStringProvider(IsOnCloud, Subdomain);
        }

        /// <summary>
        /// Returns the instance already stored in the OWIN context for this request if there is
        /// one. So repeated calls within a request share one context, and the constructor,
        /// including its database lookups, runs once. A null result is not stored, so a failing
        /// request retries construction on each call.
        /// </summary>
        public static AppContext GetOrCreateFromHttpContext(HttpContextBase httpContext)
        {
            if (httpContext == null)
                return null;

            var owin = httpContext.GetOwinContext();
            var model = owin.Get<AppContext>();
            if (model != null)
                return model;

            var appContext = CreateFromHttpContext(httpContext);
            if (appContext != null)
            {
				// Disposal is tied to the end of the request through the proxy, which
				// MvcApplication.Application_EndRequest disposes (Mono's System.Web has no
				// DisposeOnPipelineCompleted). After this call, a plain Dispose on the shared
				// instance is ignored, and every OWIN consumer can use it until the request finishes.
				httpContext.Items[typeof(DisposeProxy)] = appContext.CreateDisposeProxy();

				// Registered under both the concrete type and the interface, so OWIN consumers
				// asking for either get the same instance.
				owin.Set(appContext);
                owin.Set<IAppContext>(appContext);
            }
            return appContext;
        }

        /// <summary>
        /// Disposes the context the request created, at its end.
        /// </summary>
        internal static void DisposeAtRequestEnd(HttpContextBase httpContext)
        {
            (httpContext.Items[typeof(DisposeProxy)] as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Wraps the raw HttpContext so it can share the caching logic of the HttpContextBase
        /// overload.
        /// </summary>
        public static AppContext GetOrCreateFromHttpContext(HttpContext context)
        {
            if (context == null)
                return null;

            return GetOrCreateFromHttpContext(new HttpContextWrapper(context));
        }

        /// <summary>
        /// Returns null outside a request, where HttpContext.Current is null.
        /// </summary>
        public static AppContext GetOrCreateFromCurrentHttpContext()
        {
            return GetOrCreateFromHttpContext(HttpContext.Current);
        }

        /// <summary>
        /// Builds the organisation through OrganisationFactory. On the cloud the factory can pull
        /// the cloud organisation record by subdomain; organisation settings are read from the
        /// master database through a connection cache.
        /// </summary>
        private static IOrganisation FetchOrganisation(IConnectionStringProvider connectionStrings, Subdomain subdomain)
        {
            // Local function passed to the factory as a delegate, so the cloud lookup is only made
            // if the factory asks for it.
            Cloud.Models.Organisation CloudOrganisationProvider(Subdomain cloudSubdomain) =>
                Cloudy.GetOrganisation(cloudSubdomain);

            // Only this lookup uses the connection cache, so it is disposed as soon as the
            // organisation is built.
            using var sqlConnectionCache = new SqlConnectionCache(((IConnectionStrings) connectionStrings).MasterConnectionString, new WrappedSqlConnectionFactory());
            // Reads organisation setting values through the connection cache opened just above.
            var orgSettingProvider = new OrganisationSettingValueProvider(sqlConnectionCache);
            var factory = new OrganisationFactory(CloudOrganisationProvider, orgSettingProvider);
            // The provider must also implement IConnectionStrings; the cast throws
            // InvalidCastException otherwise.
            return factory.Create(Cloudy.Is, subdomain, (IConnectionStrings) connectionStrings);
        }

        #endregion

        #region DI

        /// <summary>
        /// The CRM, master, rebates and sync strings come from the IConnectionStrings view of the
        /// provider, while the Hangfire and SignalR strings come from the provider interface
        /// itself.
        /// </summary>
        public string GetCRMConnectionString() => ((IConnectionStrings) ConnectionStringProvider).CRMConnectionString;
        /// <summary>
        /// Builds a new CRM context each call rather than reusing LazyCRM, so the caller owns its
        /// disposal.
        /// </summary>
        public CRMContext GetCRMContextWithNoInitialAuth() => ConstructCRMContext(GetCRMConnectionString(), skipInitialAuth: true);
        /// <summary>
        /// Takes the database name from the connection string. For example,
        /// "Server=db1;Database=CrmMain" gives "CrmMain". A malformed string makes
        /// SqlConnectionStringBuilder throw.
        /// </summary>
        public string GetCRMDatabaseName() => new SqlConnectionStringBuilder(GetCRMConnectionString()).InitialCatalog;
        public string GetHangfireSqlConnectionString() => ConnectionStringProvider.HangfireConnectionString;
        public string GetMasterConnectionString() => ((IConnectionStrings) ConnectionStringProvider).MasterConnectionString;

        public string GetMasterDatabaseName() => new SqlConnectionStringBuilder(GetMasterConnectionString()).InitialCatalog;
        public string GetRebatesConnectionString() => ((IConnectionStrings) ConnectionStringProvider).RebatesConnectionString;
        public string GetSignalRSqlConnectionString() => ConnectionStringProvider.SignalRConnectionString;
        public string GetSyncConnectionString() => ((IConnectionStrings) ConnectionStringProvider).SyncConnectionString;

        public string GetSyncDatabaseName() => new SqlConnectionStringBuilder(GetSyncConnectionString()).InitialCatalog;

        /// <summary>
        /// Checks that CRM is licensed and that a current user exists before doing any other work.
        /// The list of owners is wrapped in a Lazy, so every user is loaded without auth only if
        /// the CRM context actually reads the owners.
        /// </summary>
        private CRMContext ConstructCRMContext(string crmConnectionString, bool skipInitialAuth = false)
        {
            if (!Master.LicenceSettings.IsCRMEnabled)
                throw new NotConfiguredException("CRM is not configured.");

            var masterUser = Master.User;
            if (masterUser is null)
                throw new Exception("No current user.");

            var crmUser = ModelToCRMUser(masterUser);
            var lazyOwners = new Lazy<IEnumerable<CRMOwner>>(() => Master.Users.WithoutAuth_GetAll().Select(ModelToCRMOwner));
            return new CRMContext(crmConnectionString, crmUser, lazyOwners, skipInitialAuth);
        }

        #region ModelToCRM methods

        /// <summary>
        /// Copies the master user's matching properties onto a new CRM user, then attaches that
        /// user's profile settings, which the CRM side needs for its own checks.
        /// </summary>
        public CRMUser ModelToCRMUser(MasterUser masterUser)
        {
            var crmUser = new CRMUser();
            crmUser.CopyProperties(masterUser);
            crmUser.ProfileSettings = Master.ProfileSettings.GetAllForUser(masterUser);

            return crmUser;
        }

        /// <summary>
        /// Static and without profile settings, because owners are only listed and are not checked
        /// for permissions.
        /// </summary>
        private static CRMOwner ModelToCRMOwner(MasterUser masterUser)
        {
            var crmOwner = new CRMOwner();
            crmOwner.CopyProperties(masterUser);

            return crmOwner;
        }

        /// <summary>
        /// This builds a short-lived context as the fixed user "dorlavex" for the given subdomain,
        /// only to read one session. The using block disposes it, since no dispose proxy is created
        /// here.
        /// </summary>
        internal static MasterSession GetSessionByID(string subdomain, Guid sessionId)
        {
            // Created without a dispose proxy, so the using block's Dispose is honoured and the
            // short-lived Master context is released as soon as the session is read.
            using (var appContext = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                return appContext.Master.Sessions.GetByID(sessionId);
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// On-premises installs read the configured URL. Cloud installs derive it from the
        /// subdomain, so no per-tenant setting is needed.
        /// </summary>
        public string ApplicationUrl
        {
            get
            {
                if (!IsOnCloud)
                    return Master.SystemSettingsRepository.Application_Url;
                else
                    return CloudContext.PublicDorlavexUrl(Subdomain);
            }
        }

        public bool IsRebatesEnabledForUser
        {
            get
            {
                // Two things short-circuit to false: no rebates licence on the user, or no
                // profile. A missing "DorlavexRebates" key also counts as disabled.
                if(!Master.User.RebatesLicence || Master.User.ProfileID == null) 
					return false;

                var profiles = Master.ProfileSettings.GetAllForUser(Master.User);
                // Checks the key first, so a profile without that entry returns false instead of
                // throwing.
                return profiles.ContainsKey("DorlavexRebates") && profiles["DorlavexRebates"];
			}
        }

        /// <summary>
        /// A configured URL always wins. Only when it is blank and the install is on the cloud is
        /// the public URL derived from the subdomain. Off the cloud, a blank setting is returned as
        /// it is.
        /// </summary>
        public string RebatesUrl
        {
            get
            {
                var url = Master.SystemSettingsRepository.Rebates_Url;
                if (string.IsNullOrWhiteSpace(url) && IsOnCloud)
                    url = CloudContext.PublicRebatesUrl(Subdomain);

                return url;
            }
        }

        /// <summary>
        /// Computed once per context on first access, so later changes to settings or flags are not
        /// seen by the same context.
        /// </summary>
        public AppSettings Settings => LazyAppSettings.Value;

        public string UserPilotToken
            => Master.SystemSettingsRepository.UserPilotTokenOverride ?? ConfigurationManager.AppSettings["UserPilotToken"];

        #region AppSettingsModel

        /// <summary>
        /// Snapshot of licence, feature-flag, system-setting and user-setting values read once from
        /// the Master context. Most of its properties are read-only after construction. Several
        /// flags are combined. For example, with the financial statements licence on but
        /// Feature_FSApp off, IsFSAppEnabled is false, and so are every FS sub-flag that depends on
        /// it, whatever their own flags say.
        /// </summary>
        public class AppSettings
        {
            public AppSettings(AppContext appContext)
            {
                // May return null; IsSAMLConfigured below guards against that.
                var samlRolesManager = PerRequestSAMLRolesManager.GetOrCreate();

                // Cloud installs use the cloud settings repository, which takes no arguments;
                // on-premises installs read the same values from Master's base settings.
                var budgetingAndForecastingSettingsRepository = appContext.IsOnCloud
                    ? new Dorlavex.Master.Repositories.Cloud_BudgetingAndForecastingSettingsRepository() as IBudgetingAndForecastingSettingsRepository
                    : new Dorlavex.Master.Repositories.BudgetingAndForecastingSettingsRepository(appContext.Master.BaseSettings);

                BFAppBaseUrl = budgetingAndForecastingSettingsRepository.AppBaseUrl;
                FederatedApiUrl = new Dorlavex.Master.Repositories.FederatedApiSettingsRepository().FederatedApiUrl;
                ChartRowLimit = appContext.Master.SystemSettingsRepository.Chart_Row_Limit;
                CRMOverdueDateThreshold = appContext.Master.SystemSettingsRepository.CRM_Overdue_Date_Threshold;
                CurrentVersion = "24.4.9.2";
                ExternalLinks = appContext.Master.Settings.GetExternalLinks();
                IsFSAppEnabled = appContext.Master.LicenceSettings.Licence_Financial_Statements && appContext.Master.FeatureFlagRepository.Feature_FSApp;
                IsFSCellCommentaryEnabled = IsFSAppEnabled && appContext.Master.FeatureFlagRepository.Feature_FSCellCommentary;
                IsFSHomeEnabled = IsFSAppEnabled && appContext.Master.FeatureFlagRepository.Feature_FSHome;
                IsFSInverseVarianceEnabled = IsFSAppEnabled && appContext.Master.FeatureFlagRepository.Feature_FSInverseVariance;
                IsTrialBalanceExcluded = IsFSAppEnabled && appContext.Master.FeatureFlagRepository.Feature_ETL_ExcludeTrialBalance;
                // Unlike the other FS flags, this one is not gated by IsFSAppEnabled.
                IsPresentationEnabled = appContext.Master.FeatureFlagRepository.Feature_FSWalkthroughs;
                IsFSMultiCurrencyEnabled = IsFSAppEnabled && appContext.Master.FeatureFlagRepository.Feature_FSMultiCurrency;

                IsReactHomePageEnabled = appContext.Master.FeatureFlagRepository.User_ReactHomePage;
                IsGlobalNavigationEnabled = appContext.Master.FeatureFlagRepository.Feature_CoreGlobalNavigation;

                IsNewGenChartsEnabled = appContext.Master.FeatureFlagRepository.Feature_CoreNewGenCharts;
                IsDevNewGenChartsEnabled = appContext.Master.FeatureFlagRepository.Feature_CoreDevNewGenCharts;
                IsEnhancedProfileSecurityDisabled = appContext.Master.FeatureFlagRepository.DisableEnhancedProfileSecurity;

                var processingStrategySettingValue = new Dorlavex.Master.Settings.TypedValues.ETLSyncProcessingStrategySetting(appContext.Master.BaseSettings).TypedValue;

                // Any strategy value above zero counts as deferred processing. For example, 0
                // gives false and 2 gives true.
                IsSyncDeferredProcessingEnabled = processingStrategySettingValue > 0;
                IsPostSyncActionsEnabled = appContext.Master.FeatureFlagRepository.Feature_PostSyncActions;

                IsCloud = appContext.IsOnCloud;
                IsCRM = appContext.Master.LicenceSettings.IsCRMEnabled;
                IsFinancialStatementsEnabled = appContext.Master.LicenceSettings.Licence_Financial_Statements;
                IsExternalLinksEnabled = appContext.Master.SystemSettingsRepository.External_Links;
                IsInAppCampaignEnabled = appContext.Master.FeatureFlagRepository.Feature_In_App_Campaign;
                IsCustomActionConfigEditorEnabled = appContext.Master.FeatureFlagRepository.Feature_CustomActionConfigEditor;
                IsRebatesEnabled = appContext.Master.LicenceSettings.IsRebatesEnabled;
                IsNewNavigationEnabled = appContext.Master.FeatureFlagRepository.Feature_NewNavigation;

				// Only expanded when the new navigation is on. With the flag off, the stored menu
				// preference is ignored.
				IsSideNavMenuExpanded = IsNewNavigationEnabled && appContext.Master.SystemSettingsRepository.IsSideNavMenuExpanded;
				IsNewNavigationSwitchEnabled = appContext.Master.FeatureFlagRepository.Feature_NewNavigationSwitch;
                IsNonUniqueEmailAllowed = appContext.Master.FeatureFlagRepository.Feature_NonUniqueEmail;

				// False when no roles manager exists or SAML roles are unavailable; the identity
				// provider is only read after both of those checks pass.
				IsSAMLConfigured = samlRolesManager?.SAMLRolesAvailable == true && samlRolesManager.IdentityProvider.IsConfigured;
                IsSMTPConfigured = appContext.Master.SystemSettingsRepository.IsSMTPConfigured;
                IsDashboardLazyLoadingEnabled = appContext.Master.FeatureFlagRepository.Feature_DashboardLazyLoading;
                IsAnalyticsPGMNestedGridDisabled = appContext.Master.FeatureFlagRepository.Feature_Analytics_DisablePGMNestedGrid;
                LicenceName = appContext.Master.LicenceSettings.Licence_Name;
                PeriodDialogAdditionalYears = appContext.Master.SystemSettingsRepository.PeriodDialogAdditionalYears;
                RebatesUrl = appContext.RebatesUrl;
                TextWidgetsEnableHTML = appContext.Master.SystemSettingsRepository.Text_Widgets_Enable_Html;
                TranCount = appContext.Master.SystemSettingsRepository.UserOrGlobalTranCount;
                UserPilotToken = appContext.UserPilotToken;
                HeapAnalyticsId = appContext.HeapAnalyticsId;
                DisableUrlWidgetSecurityImprovements = new Dorlavex.App.Settings.DisableUrlWidgetSecurityImprovementsSetting(appContext).TypedValue;
                EnableHideExportParameters = appContext.Master.FeatureFlagRepository.Feature_ETL_EnableHideExportParameters;
                ConnectorPermissions = appContext.Master.ConnectorPermissions.ToDto();
                // Reads the style settings of the current user, so a current user must exist when
                // the settings are first built.
                UserStyleSettings = Dorlavex.Master.Settings.TypedValues.FSUserStyleSettings.Retrieve(appContext.Master.UserSettingRepository, appContext.Master.User.ID);

                // Non-cloud organisations always get C# access. Cloud organisations need the
                // feature flag.
                EnableCustomActionCSharpAccess = !appContext.Organisation.IsCloud || appContext.Master.FeatureFlagRepository.Feature_EnableCustomActionCSharpAccess;

                // Provides access to the Dynamic Logo
                DynamicLogo = appContext.GetDynamicLogo(HttpContext.Current);
                // Both logo lookups catch their own errors and return null, so a broken logo
                // setting never stops the settings from being built.
                DynamicLogoCollapsed = appContext.GetDynamicLogoCollapsed(HttpContext.Current);
                IsCustomLogoEnabled = appContext.Master.FeatureFlagRepository.Feature_CustomLogoEnabled;

				IsDatabaseEditingEnabled = appContext.Master.FeatureFlagRepository.Feature_EnableDatabaseEditing;
                IsNewAdminAppEnabled = appContext.Master.FeatureFlagRepository.Feature_NewAdminApp;
                IsLegacyApiAuthNEnabled = appContext.Master.FeatureFlagRepository.Feature_LegacyApiAuthN;
            }

            public bool AppendedColumns { get; }
            public string BFAppBaseUrl { get; }
            public string ChartRowLimit { get; }
            public bool EnableCustomActionCSharpAccess { get; }
            public bool EnableHideExportParameters { get; }
            public bool EnableDorlavexConnect { get; }
            public ConnectorPermissionsDto ConnectorPermissions { get; }
            public string FederatedApiUrl { get; }

            public bool IsGlobalNavigationEnabled { get; }
            public bool IsNewGenChartsEnabled { get; }
            public bool IsDevNewGenChartsEnabled { get; }

            public DateTime? CRMOverdueDateThreshold { get; set; }
            public string CurrentVersion { get; }
            public bool DisableUrlWidgetSecurityImprovements { get; }
            public Dictionary<string, string> ExternalLinks { get; }
            public string HeapAnalyticsId { get; }
            public bool IsCloud { get; }

            [JsonProperty("isCrm")]
            public bool IsCRM { get; }

            public bool IsCustomActionConfigEditorEnabled { get; }
            public bool IsDashboardLazyLoadingEnabled { get; }
            public bool IsExternalLinksEnabled { get; }
            public bool IsFinancialStatementsEnabled { get; }
            public bool IsInAppCampaignEnabled { get; }
            public bool IsNonUniqueEmailAllowed { get; }
            public bool IsEnhancedProfileSecurityDisabled { get; }
            public bool IsAnalyticsPGMNestedGridDisabled { get; }
            public bool IsSyncDeferredProcessingEnabled { get; }
            public bool IsPostSyncActionsEnabled { get; }
            public bool IsFSAppEnabled { get; }
            public bool IsFSCellCommentaryEnabled { get; }
            public bool IsFSHomeEnabled { get; }
            public bool IsFSInverseVarianceEnabled { get; }
            public bool IsTrialBalanceExcluded { get; }
            public bool IsPresentationEnabled { get; }
            public bool IsFSMultiCurrencyEnabled { get; }
            public bool IsReactHomePageEnabled { get; }
            public bool IsRebatesEnabled { get; }
            public bool IsSAMLConfigured { get; }
            public bool IsSMTPConfigured { get; }
            public string LicenceName { get; }
            public bool IsNewNavigationEnabled { get;  }
            public bool IsNewNavigationSwitchEnabled { get;  }
            public bool IsNewAdminAppEnabled { get;  }

            public bool IsLegacyApiAuthNEnabled { get; }

            public bool IsSideNavMenuExpanded { get;  }
            public int PeriodDialogAdditionalYears { get; set; }
            public string RebatesUrl { get; }
            public bool TextWidgetsEnableHTML { get; }
            public string TranCount { get; }
            public string UserPilotToken { get; }
            public Dorlavex.Master.Settings.TypedValues.FSUserStyleSettings UserStyleSettings { get; }
            public string DynamicLogo { get; }
            public string DynamicLogoCollapsed { get; }
            public bool IsCustomLogoEnabled { get; }
            public bool IsDatabaseEditingEnabled { get; }
        }

        /// <summary>
        /// Declared last in the constructor so that the Master context it reads through is already
        /// set up.
        /// </summary>
        private Lazy<AppSettings> LazyAppSettings { get; }

        #endregion

        #region Logo related things

        /// <summary>
        /// Gets Encoded Dynamic Log from server
        /// </summary>
        /// <param name="httpContext">httpContext</param>
        /// <param name="dynamicLogoPath">dynamic Logo path</param>
        private string GetDynamicLogoEncoded(HttpContext httpContext, string dynamicLogoPath)
        {
            try
            {
                if (dynamicLogoPath != null)
                    return ServerUtilities.EncodeDynamicLogo(dynamicLogoPath, httpContext);
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// A per-user "DynamicLogoPath" value overrides the system-wide path. If both are null, or
        /// reading either one throws, for example with no current user, the result is null.
        /// </summary>
        public string GetDynamicLogo(HttpContext httpContext)
        {
            try
            {
                string providedPath = Master.SystemSettingsRepository.Dynamic_Logo_Path;

                string overridingPath = Master.BaseSettings.FindUserValue("DynamicLogoPath", Master.User.ID);
                return GetDynamicLogoEncoded(httpContext, overridingPath ?? providedPath);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Same lookup as GetDynamicLogo, but with the collapsed-logo system setting and the
        /// per-user "DynamicLogoCollapsedPath" key.
        /// </summary>
        public string GetDynamicLogoCollapsed(HttpContext httpContext)
        {
            try
            {
                string providedPath = Master.SystemSettingsRepository.Dynamic_Logo_Collapsed_Path;

                string overridingPath = Master.BaseSettings.FindUserValue("DynamicLogoCollapsedPath", Master.User.ID);
                return GetDynamicLogoEncoded(httpContext, overridingPath ?? providedPath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Falls back in three steps: the system setting; then, on the cloud only, the cloud
        /// location plus the subdomain; then a "Sync" folder under the application base directory.
        /// For example, a blank setting with cloud location "D:\Sync" and subdomain "sales" gives
        /// "D:\Sync\sales". Environment variables in the result are expanded, and the directory is
        /// created if it does not exist, so callers can write to it at once.
        /// </summary>
        public string GetSyncFilesLocation()
        {
            var syncFilesLocation = Master.SystemSettingsRepository.Sync_Files_Location;
            if (string.IsNullOrWhiteSpace(syncFilesLocation) && IsOnCloud)
                syncFilesLocation = Path.Combine(CloudContext.Settings.Sync_Files_Location, Subdomain);

            if (string.IsNullOrWhiteSpace(syncFilesLocation))
                syncFilesLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sync");

            var location = Environment.ExpandEnvironmentVariables(syncFilesLocation);
            Directory.CreateDirectory(location);

            return location;
        }


        /// <summary>
        /// Uses the same three-step fallback as GetSyncFilesLocation, ending in a "Temp" folder,
        /// and likewise expands variables and creates the directory.
        /// </summary>
        public string GetTempFilesLocation()
        {
            var tempFilesLocation = Master.SystemSettingsRepository.Temp_Files_Location;
            if (string.IsNullOrWhiteSpace(tempFilesLocation) && IsOnCloud)
                tempFilesLocation = Path.Combine(CloudContext.Settings.Temp_Files_Location, Subdomain);

            if (string.IsNullOrWhiteSpace(tempFilesLocation))
                tempFilesLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

            var location = Environment.ExpandEnvironmentVariables(tempFilesLocation);
            Directory.CreateDirectory(location);

            return location;
        }

        internal string GetTempFilesLocationForCurrentUser()
        {
            // Appends "User" plus the current user's id, so user 42 gets "User42". With no current
            // user the folder is just "User". Only the base temp directory is created here, not
            // this subfolder.
            return Path.Combine(GetTempFilesLocation(), "User" + Master.User?.ID);
        }

        /// <summary>
        /// Tests the rebates database by opening a connection and closing it straight away. The
        /// connection string starts empty, so if reading it throws, the failure message carries no
        /// server details.
        /// </summary>
        public bool IsOrganisationRebatesConnected(out string message)
        {
            string sqlConnectionString = "";

            try
            {
                sqlConnectionString = GetRebatesConnectionString();
                using (var connection = new SqlConnection(sqlConnectionString))
                    connection.Open();

                message = Language.ConnectionSuccessful;
                return true;
            }
            catch (Exception e)
            {
                // The connection name passed here becomes the first line of the failure message.
                message = GetFailedConnectionInformation("Dorlavex Rebates", e, sqlConnectionString);
                return false;
            }
        }

        #region Feature checks

        /// <summary>
        /// Needs both the organisation's rebates licence and the user-level checks in
        /// IsRebatesEnabledForUser.
        /// </summary>
        public bool IsRebatesAccessibleToCurrentUser()
        {
            return Master.LicenceSettings.IsRebatesEnabled && IsRebatesEnabledForUser;
        }

        public bool IsFinancialStatementsAccessibleToCurrentUser()
        {
            // Checks only the organisation licence; the current user is not consulted.
            return Master.LicenceSettings.Licence_Financial_Statements;
        }

        public bool IsBusinessAndForecastingAccessibleToCurrentUser()
        {
            // Both the BudgetingAndForecasting profile setting and the organisation licence must
            // be true.
            bool profilePermitsBudgeting = Master.ProfileSettings.GetAllForUser(Master.User, true)
                .ValueOrDefault("BudgetingAndForecasting");

            return profilePermitsBudgeting &&
                   Master.LicenceSettings.Licence_Budgeting_And_Forecasting;
        }

        public bool IsCRMAccessibleToCurrentUser()
        {
            // Builds a CRM user from the current master user just to read its CRMLicence, so each
            // call also loads that user's profile settings.
            return Master.LicenceSettings.IsCRMEnabled &&
                   ModelToCRMUser(Master.User).CRMLicence;
        }

        #endregion

        /// <summary>
        /// Gets Failed connection information 
        /// </summary>
        /// <param name="connectionName">To check (DB or Rebates)</param>
        /// <param name="exception">Exception to use</param>
        /// <param name="sqlConnectionString">Current Sql connection string</param>
        private static string GetFailedConnectionInformation(string connectionName,Exception exception, string sqlConnectionString)
        {
            var result = new StringBuilder();
            result.AppendLine("Cannot establish a connection to " + connectionName + ".");
            result.AppendLine(exception.GetMessage());

            if (!string.IsNullOrWhiteSpace(sqlConnectionString))
            {
                // A malformed connection string must not hide the original error, so a parse
                // failure is added as extra lines instead of being thrown.
                try
                {
                    var cs = new SqlConnectionStringBuilder(sqlConnectionString);
                    result.AppendLine("Server: " + cs.DataSource);
                    result.AppendLine("Database: " + cs.InitialCatalog);
                    result.AppendLine("Username: " + cs.UserID);
                }
                catch (Exception ex2)
                {
                    result.AppendLine("There was an error retrieving connection information.");
                    result.AppendLine(ex2.GetMessage());
                }
                
            }

            return result.ToString();
        }

        /// <summary>
        /// Used to clean up things which need to be disposed when the AppContext goes out of scope
        /// </summary>
        public void Dispose()
        {
            // Ignored while a dispose proxy owns this instance; see DisposeInternal.
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            DisposeInternal(disposing, false);
        }

        /// <summary>
        /// Once a proxy exists, only a forced call from the proxy runs. The disposedValue check
        /// makes repeated calls harmless. Only contexts whose Lazy has already produced a value are
        /// disposed, so disposal never builds a context just to release it.
        /// </summary>
        private void DisposeInternal(bool disposing, bool force)
		{
            if (!disposeEnabled && !force)
                return;

            if (!disposedValue)
            {
                if (disposing)
                {
                    if (LazyCloud.IsValueCreated)
                        LazyCloud.Value?.Dispose();
                    if (LazyCRM.IsValueCreated)
                        LazyCRM.Value?.Dispose();
                    if (LazyMaster.IsValueCreated)
                        LazyMaster.Value?.Dispose();
                    if (LazyRebates.IsValueCreated)
                        LazyRebates.Value?.Dispose();

                    // Ends the NLog scope pushed in SetSubdomain, so the subdomain property stops
                    // being attached to log entries.
                    SubdomainLoggingScope?.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Turns off ordinary disposal before returning the proxy. From then on, a using block or a
        /// plain Dispose from any request consumer leaves the shared instance intact until the
        /// request ends.
        /// </summary>
        private DisposeProxy CreateDisposeProxy()
        {
            disposeEnabled = false;
            return new(this);
		}
		/// <summary>
		/// The only path that passes force as true, so it is what finally releases a request-scoped
		/// context.
		/// </summary>
		private class DisposeProxy : IDisposable
		{
			private readonly AppContext _target;

			public DisposeProxy(AppContext target)
			{
				this._target = target;
			}

			public void Dispose()
			{
				_target?.DisposeInternal(true, true);
			}
		}

        #endregion

        #region Helpers

        #region InitialieSetting Methods

        /// <summary>
        /// Every call here reads Master, which builds the Master context during construction. This
        /// must therefore run after InitialiseLazyContexts.
        /// </summary>
        private void InitialiseFinancialStatementsAndAuthorisationServices()
        {
            FSAuthorisationService = new FSAuthorisationService(Master.LazyAuthorisationRequestor);
            StatementsService = StatementsService.CreateWithMasterConnectionString(GetMasterConnectionString(), Master.LazyAuthorisationRequestor, Master.LazyRestrictions);
            BudgetMappingsService = BudgetMappingsService.CreateWithMasterConnectionString(GetMasterConnectionString(), Master.LazyAuthorisationRequestor);
        }

        private void InitialiseLazyCloud()
        {
            // Passes the method group, so the cloud context is only fetched the first time
            // CloudContext is read on a cloud install.
            LazyCloud = new Lazy<CloudContext>(Cloudy.GetCloudContext);
        }

        private void InitialiseLazyContexts(string username, IMasterEntities masterEntities, ISyncEntities syncEntities)
        {
            // The factory wires up the build-job service before creating the MasterContext. The
            // queueing delegate handed to MasterContext ignores its argument and always returns
            // this service's QueueBuildFireAndForget.
            LazyMaster = new Lazy<MasterContext>(() =>
            {
                var jobHelper = new JobHelper();
                new CancelBuildsHungInHangfire(jobHelper);
                var lazyExplicitScopeFactory = WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope();
                var lazyBackgroundJobClient = new Lazy<IBackgroundJobClient>(() => new BackgroundJobClient());
                var buildJobService = new BuildJobService(lazyBackgroundJobClient, lazyExplicitScopeFactory);
                new BuildSchedulerFactory(
                    new GlobalBuildDelayProvider(),
                    new AppContextProvider(),
                    new BuildDeferralCalculator(),
                    new CancelBuildsHungInHangfire(jobHelper),
                    new ConnectionStringProviderFactory(),
                    new MasterExceptionLogger(),
                    appContext => appContext.Master.FeatureFlagRepository,
                    buildJobService,
                    lazyBackgroundJobClient);

                // Receives GetTempFilesLocation as a delegate, so the temp path is resolved when
                // Master needs it and not here, before Master exists.
                var masterContext = new MasterContext(
                    masterEntities,
                    syncEntities,
                    Organisation,
                    null,
                    new ExplicitUsernameProvider(username),
                    GetTempFilesLocation,
                    masterEnt => buildJobService.QueueBuildFireAndForget,
                    Events.EventBus,
                    new AppConfigBrandProvider());

                // Assigned after construction because its factory reads masterContext's own
                // SystemSettingsRepository. CloudContext is null off the cloud, so null settings
                // are passed there.
                masterContext.LazySyncFilesLocationProvider = new Lazy<Dorlavex.Master.App.ISyncFilesLocationProvider>(() =>
                    SyncFilesLocationProviderFactory.Create(masterContext.SystemSettingsRepository, CloudContext?.Settings, IsOnCloud, Subdomain, new DirectoryCreator()));

                return masterContext;
            });

            // The rebates and CRM contexts take their connection strings from the organisation,
            // not from ConnectionStringProvider.
            LazyRebates = new Lazy<RebatesContext>(() => new RebatesContext(((IConnectionStrings) Organisation).RebatesConnectionString, Master));

            LazyCRM = new Lazy<CRMContext>(() => ConstructCRMContext(((IConnectionStrings) Organisation).CRMConnectionString));

            // Outside a request, HttpContext.Current is null, so the cache is given a null session
            // id; this is the case in RunActionInTask's task.
            LazyCache = new Lazy<Cache.Cache>(() => new Cache.Cache(this, Organisation, Master.User.ID, Master.LazyAuthorisationRequestor, Master.LazyRestrictions, HttpContext.Current?.Session?.SessionID));
        }

        /// <summary>
        /// Sets subdomain for thread from session
        /// </summary>
        private void SetSubdomain(string subdomain)
        {
            // Runs only on cloud installs. A blank subdomain, or "localhost" in any letter case,
            // throws ArgumentException, which stops the constructor before any connection is
            // chosen.
            void ValidateSubdomainForCloud()
            {
                if (!Cloudy.Is) return;

                if (string.IsNullOrWhiteSpace(subdomain))
                    throw new ArgumentException("Subdomain is required.", nameof(subdomain));

                if (subdomain.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Dorlavex can not be accessed via localhost.", nameof(subdomain));
            }

            ValidateSubdomainForCloud();

            // Off the cloud the session's subdomain is discarded and Subdomain stays null, which
            // the cloud-only fallbacks elsewhere rely on.
            Subdomain = IsOnCloud ? Subdomain.Create(subdomain) : null;
            // Logs "-" for the subdomain when there is none, so the property is always present.
            SubdomainLoggingScope = NLog.ScopeContext.PushProperty("subdomain", Subdomain?.Value ?? "-");
        }
        /// <summary>
        /// Reads static state through Cloudy, so every instance in the process gives the same
        /// answer.
        /// </summary>
        public bool IsOnCloud => Cloudy.Is;

        #endregion
        /// <summary>
        /// Expression-bodied, so each read returns a new Lazy, and each one reads
        /// Master.LogErrorLogger again when its value is first taken.
        /// </summary>
        internal Lazy<IApplicationErrorLogger> LazyApplicationErrorLogger => new(() => Master.LogErrorLogger);

        /// <summary>
        /// Runs the given action in a new task
        /// </summary>
        /// <param name="action">method to run</param>
        /// <param name="asUser">the username to run as (current users cache is applied to this new user's cache)</param>
        public void RunActionInTask(Action<AppContext> action, string asUser = null)
        {
            // The user, subdomain and cache contents are captured on the calling thread, because
            // the task runs against a new context of its own.
            var taskUsername = asUser ?? Username;
            var taskSubdomain = Subdomain;
            var cacheDictionaryValues = Cache.GetDictionaryValues();
            // Fire-and-forget: the method returns void and no Task is handed back. An exception
            // rethrown below therefore stays on the faulted task, and the error log line is where
            // a failure shows.
            Task.Factory.StartNew(() =>
            {

                // StartActivity returns null when nothing is listening, and the null-conditional
                // chain then skips the tags and leaves activity null.
                using (var activity = Shared.Logging.Instrumentation.Tracing.ActivitySource.StartActivity(ActivityKind.Server, name: "RunActionInTask")?
                    .SetTag("user.name", taskUsername)?
                    .SetTag("user.subdomain",taskSubdomain))
                {
                    // The task's own context is disposed when the action ends, whether or not it
                    // throws.
                    using (var appContext = new AppContext(CurrentSession.CreateExplicit(taskUsername, taskSubdomain, new IsCloudy())))
                    {
                        try
                        {
                            var stopWatch = Stopwatch.StartNew();
                            // Started and running are both raised before the action. Running is
                            // lowered again in the finally block, so it tracks jobs currently in
                            // flight.
                            Shared.Logging.Instrumentation.Metrics.JobCounter.Add(1, tpljobTag, new KeyValuePair<string, object?>(Shared.Logging.Instrumentation.Metrics.JobStatusKey, Shared.Logging.Instrumentation.Metrics.JobStatusStarted));
                            Shared.Logging.Instrumentation.Metrics.JobCounter.Add(1, tpljobTag, new KeyValuePair<string, object?>(Shared.Logging.Instrumentation.Metrics.JobStatusKey, Shared.Logging.Instrumentation.Metrics.JobStatusRunning));
                            // Copies the caller's cache entries in before the action runs, so the
                            // action sees what the caller had cached.
                            appContext.Cache.AddDictionaryValues(cacheDictionaryValues);

                            action(appContext);

                            // Duration is recorded in whole seconds; Convert.ToInt32 rounds to the
                            // nearest integer, so 2.6 seconds is recorded as 3.
                            Shared.Logging.Instrumentation.Metrics.JobHistogram.Record(Convert.ToInt32(stopWatch.Elapsed.TotalSeconds), tpljobTag);
                            Shared.Logging.Instrumentation.Metrics.JobCounter.Add(1, tpljobTag, new KeyValuePair<string, object?>(Shared.Logging.Instrumentation.Metrics.JobStatusKey, Shared.Logging.Instrumentation.Metrics.JobStatusCompleted));
                        }
                        catch (Exception ex)
                        {
                            Shared.Logging.Instrumentation.Metrics.JobCounter.Add(1, tpljobTag, new KeyValuePair<string, object?>(Shared.Logging.Instrumentation.Metrics.JobStatusKey, Shared.Logging.Instrumentation.Metrics.JobStatusFailed));
                            activity?.SetStatus(ActivityStatusCode.Error, ex.Message);
                            activity?.RecordException(ex);
                            Logger.Error(ex, "Error in RunActionInTask");
                            throw;
                        }
                        finally
                        {
                            // Runs on both success and failure, balancing the +1 to running made
                            // before the action.
                            Shared.Logging.Instrumentation.Metrics.JobCounter.Add(-1, tpljobTag, new KeyValuePair<string, object?>(Shared.Logging.Instrumentation.Metrics.JobStatusKey, Shared.Logging.Instrumentation.Metrics.JobStatusRunning));
                        }
                    }
                }
            });
        }

        #endregion
    }
}
