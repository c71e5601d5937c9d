/*
 * Serves the signed-in user's main pages: the home page, the shared list view for dashboards,
 * databases and favourites, the Finance and Budgeting-and-Forecasting app shells, and the read and
 * update of personal settings. It also serves two anonymous scripts, a client-cached constants
 * object and the language resources view. Collaborators arrive through the constructor, while most
 * actions also use the `master` context and `AppContext` that this class does not declare. The
 * external-asset actions load head and body markup from a base URL and hand it to a view, and the
 * settings pair sends a `SettingsModel` to the view and accepts the same shape back.
 */
using Newtonsoft.Json;
using Dorlavex.Branding;
using Dorlavex.Constants;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Controllers.ExternalFrontendAssets;
using static Dorlavex.Database.Constants;
using Dorlavex.Database.Metadata;
using static Dorlavex.Database.Metadata.PeriodType;
using static Dorlavex.Database.Metadata.Property;
using Dorlavex.Identity;
using Dorlavex.Loggers;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Dorlavex.QueryModels;
using Dorlavex.CRM.Constants;
using Dorlavex.CRM.Models;
using Dorlavex.Constants.ETL.Connector;
using Dorlavex.Services;
using Dorlavex.Sync.Entities;
using Dorlavex.ViewModels;
using static Shared.Constants;
using Shared.CQS;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging.Logger;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Models;
using Shared.Validation;
using Shared.Web.Cookies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using Dorlavex.Models.Helpers;
using Dorlavex.Database;
using static Shared.Helpers.Filter;
using System.Dynamic;
using System.Web.Script.Serialization;
using Shared.Exceptions;
using Dorlavex.ProcessedQueryResult;
using System.IO;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Dashboard = Dorlavex.Models.Master.Dashboard;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Exceptions;
using Dorlavex.Controllers.API;
using Dorlavex.Cloud;
using Dorlavex.Sync.Server;
using CSharpFunctionalExtensions;
using static Dorlavex.Constants.CodeExecution;
using OpenFeature;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// Most actions end in a view or JSON. Failed access checks throw typed exceptions rather than
    /// returning error results, so callers see whatever the surrounding pipeline does with those
    /// exceptions.
    /// </summary>
    public class HomeController : BaseController
    {
        private IQueryHandler<GetQueryQuery, QueryXml> GetQueryHandler { get; }
        /// <summary>
        /// Checks the current user's rights: `Authorise` guards the FS and BF pages, and
        /// `HasProfileSetting` drives the alert and CRM flags on the settings page.
        /// </summary>
        private readonly IAuthorisationRequestor ApplicationUser;
        private readonly IApplicationErrorLogger ApplicationErrorLogger;
        /// <summary>
        /// Supplies `AppBaseUrl`, the base URL that `BF` loads the budgeting front-end head and
        /// body markup from.
        /// </summary>
        private IBudgetingAndForecastingSettingsRepository BudgetingAndForecastingSettingRepository { get; }
        private ICalendarContext Calendar { get; }
        /// <summary>
        /// Read by `Index` for the `User_ReactHomePage` flag, which decides whether the external
        /// home page assets are loaded.
        /// </summary>
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private IFavouriteContext FavouriteContext { get; }
        private IProfileSettingContext ProfileSettingContext { get; }
        private IUserSettingRepository UserSettingRepository { get; }
        private ILogRecentContext LogRecentContext { get; }
        /// <summary>
        /// Supplies the `FederatedApiUrl` passed into the BF view model next to the loaded assets.
        /// </summary>
        private IFederatedApiSettingsRepository FederatedApiSettingsRepository { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        /// <summary>
        /// Converts between numeric user IDs and `GlobalIdentifier` values in both directions:
        /// `ToGlobalId` when building the settings model and `LookupUserId` when saving it.
        /// </summary>
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        /// <summary>
        /// Used only by the settings page, to ask whether this user may change their own password.
        /// </summary>
        private IUserAuthoriser UserAuthoriser { get; }
        /// <summary>
        /// Builds the view model for the Finance landing page from the database, the master context
        /// and the app context.
        /// </summary>
        private readonly IFSAppService _fsAppService;

        /// <summary>
        /// Every dependency is stored exactly as received. Nothing is validated here, so a null
        /// argument only surfaces when an action first uses that member.
        /// </summary>
        public HomeController(
            IQueryHandler<GetQueryQuery, QueryXml> getQueryHandler,
            IAuthorisationRequestor applicationUser,
            IBudgetingAndForecastingSettingsRepository budgetingAndForecastingSettingRepository,
            ICalendarContext calendar,
            IFeatureFlagRepository featureFlagRepository,
            ISystemSettingRepository systemSettingRepository,
            ILicenceSettingContext licenceSettings,
            IFavouriteContext favouriteContext,
            IProfileSettingContext profileSettings,
            IUserSettingRepository userSettingRepository,
            IApplicationErrorLogger applicationErrorLogger,
            ILogRecentContext logRecentContext,
            IFederatedApiSettingsRepository federatedApiSettingsRepository,
            IDatabaseAuthoriser databaseAuthoriser,
            IGlobalIdentifierLookup globalIdentifierLookup,
            IUserAuthoriser userAuthoriser,
            IFSAppService fsAppService)
        {
            GetQueryHandler = getQueryHandler;
            ApplicationUser = applicationUser;
            BudgetingAndForecastingSettingRepository = budgetingAndForecastingSettingRepository;
            Calendar = calendar;
            FeatureFlagRepository = featureFlagRepository;
            SystemSettingRepository = systemSettingRepository;
            LicenceSettings = licenceSettings;
            FavouriteContext = favouriteContext;
            ProfileSettingContext = profileSettings;
            UserSettingRepository = userSettingRepository;
            ApplicationErrorLogger = applicationErrorLogger;
            LogRecentContext = logRecentContext;
            FederatedApiSettingsRepository = federatedApiSettingsRepository;
            DatabaseAuthoriser = databaseAuthoriser;
            GlobalIdentifierLookup = globalIdentifierLookup;
            UserAuthoriser = userAuthoriser;
            _fsAppService = fsAppService;
        }

        [HttpGet]
        public async Task<ActionResult> FS(int id)
        {
            // Checks the "Databases" right before any lookup, so an unauthorised caller never
            // reaches the database query.
            ApplicationUser.Authorise("Databases");

            // Empties the whole shared query result cache each time this page opens, not just the
            // entries for the requested database, so later queries are recomputed.
            AppContext.Cache.QueryResultCache.Clear();

            var database = await master.Databases.FindAsync(id);

            // A missing ID and a database the user may not see raise the same exception, so the
            // response does not reveal whether the ID exists.
            if (database == null || !database.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);
            }

            if (!master.DatabaseIsReady(database))
            {
                throw new Exception(LanguageResources.Language.DatabaseIsUnavailable);
            }

            // Only databases whose `Type` is exactly "Finance" get this page. The comparison is
            // case-sensitive, so "finance" is also treated as page not found.
            if (database.Type != "Finance")
            {
                throw new NotFoundException(LanguageResources.Language.PageNotFound);
            }

            // Logs the access before the FS app setting is checked, so a log entry is written even
            // when the next check rejects the request.
            DorlavexLogger.FinanceDatabaseAccessed(AppContext, this);

            if (!AppContext.Settings.IsFSAppEnabled)
            {
                throw new Exception(LanguageResources.Language.PageNotFound);
            }

            // The FS service builds the model only after authorisation, readiness, type and the
            // app setting have all passed.
            var model = await _fsAppService.GetFSAppViewModel(database, master, AppContext);

            return View("DatabaseFSLanding", model);

        }

        [HttpGet]
        public async Task<ActionResult> BF()
        {
            // Requires the "BudgetingAndForecasting" right. No database is involved, so this check
            // is the only access gate on the page.
            ApplicationUser.Authorise("BudgetingAndForecasting");

            var baseUrl = BudgetingAndForecastingSettingRepository.AppBaseUrl;
            // Fetches the front-end head and body markup from the configured base URL on every
            // request. Nothing is cached here, so each page view repeats the load.
            LoadedAssetContent frontendAssets = await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery { BaseUrl = baseUrl });
            // The view receives the raw head and body markup plus the federated API URL, which the
            // loaded front end can use to reach its API.
            var model = new BFViewModel { BFBody = frontendAssets.Body, BFHead = frontendAssets.Head, FederatedApiUrl = FederatedApiSettingsRepository.FederatedApiUrl };
            return View("DatabaseBFLanding", model);

        }

        /// <summary>
        /// Anonymous, because the script is needed before sign-in. The output cache lets the
        /// browser keep the response for `int.MaxValue` seconds, varying by every query parameter,
        /// so changes to these constants only reach clients that request a different URL.
        /// </summary>
        [AllowAnonymous, HttpGet]
        [OutputCache(Duration = int.MaxValue, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult ConstantsJS()
        {
            // Gathers server-side constant classes and enums into one anonymous object. The
            // property names here become the keys the browser reads under `_CONSTANTS`, so
            // renaming one also changes the client-side name.
            var constantsObject = new
            {
                AuditLogActions = typeof(Dorlavex.Constants.AuditLogActions).AsDictionary(),
                BuildLogTypes = typeof(Shared.Constants.BuildLogTypes).AsDictionary(),
                BuildNotificationsAlertsStatuses = BuildNotificationStatuses.StatusKeyValueMap,
                DatabaseStatuses = typeof(DatabaseStatuses).AsDictionary(),
                LogBuildStatus = typeof(LogBuildStatus).AsEnumNamesDictionary(),
                ChangeLog = typeof(MasterConstants.Designer.ChangeLog).AsDictionary(),
                PropertyDataTypes = typeof(DataType).AsEnumNamesDictionary(),
                DashboardLineDisplays = typeof(DashboardLineDisplay).AsDictionary(),
                WidgetFilterOrder = typeof(MasterConstants.WidgetFilterOrder).AsDictionary(),
                DatabaseTypes = typeof(DatabaseTypes).AsDictionary(),
                DateTimeStyle = Project
                .SupportedDateTimeFormats
                .OrderBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value),
                Designer = typeof(MasterConstants.Designer).AsDictionary(),
                DeziEntityTypes = typeof(Dorlavex.Master.Constants.EntityTypes).AsDictionary(),
                ErrorCodes = typeof(ErrorCodes).AsDictionary(),
                ExportConstants = typeof(ExportConstants).AsDictionary(),
                IncludeAsProperty = typeof(Dorlavex.Master.Models.Project.Dimension.IncludeAsProperty).AsDictionary(),
                FinancialStatements = FinancialStatementsAsDictionary(),
                HttpStatusCodes = typeof(HttpStatusCodes).AsDictionary(),
                DbSummaryType = typeof(SummaryType).AsDictionary(),
                SummaryNameLookup = BuildViewsStrategy.NameLookup,
                DbRollingHistoryTypes = typeof(RollingHistoryTypes).AsDictionary(),
                CAction = typeof(MasterConstants.CustomActionLanguageTypes).AsDictionary(),
                Parameters = typeof(MasterConstants.ParameterTypes).AsDictionary(),
                ParametersQuery = typeof(MasterConstants.ParameterTypes.QueryParameterTypes).AsDictionary(),
                ParametersRebateCalculation = typeof(MasterConstants.ParameterTypes.RebateCalculationParameterTypes).AsDictionary(),
                ParametersScheduled = typeof(MasterConstants.ParameterTypes.ScheduledParameterTypes).AsDictionary(),
                CustomActionTypes = typeof(MasterConstants.CustomActionTypes).AsDictionary(),
                CustomConnTypes = typeof(MasterConstants.ConnectorParameterTypes).AsDictionary(),
                SyncItemStatuses = typeof(Dorlavex.Constants.Sync.Constants.ItemStatuses).AsDictionary(),
                SyncSourceTypes = typeof(Dorlavex.Constants.Sync.Constants.SourceTypes).AsDictionary(),
                MaxDate = "2090-09-18",
                MeasureFormats = MasterConstants.MeasureFormats.Formats,
                MinDate = "2001-01-01",
                OffsetType = typeof(OffsetType).AsEnumNamesDictionary(),
                PeriodType = typeof(Dorlavex.Query.Constants.PeriodType).AsDictionary(),
                PeriodTypes = typeof(Dorlavex.Database.Metadata.PeriodType.Types).AsDictionary(),
                DorlavexLicenceTypes = typeof(DorlavexLicenceTypes).AsDictionary(),
                PropertyDataType = typeof(Dorlavex.Database.Metadata.Property.DataType).AsDictionary(),
                SyncSourceStatuses = typeof(Dorlavex.Constants.Sync.Constants.SourceStatuses).AsDictionary(),
                SqlPreviews = typeof(SqlPreviews).AsDictionary(),
                JobStatus = typeof(JobStatuses).AsDictionary(),
                SyncScriptLogStatuses = typeof(Dorlavex.Constants.Sync.SyncScriptLogStatuses).AsDictionary(),
                SyncSessionSummary = typeof(JsSyncSessionSummary.SummaryDescriptions).AsDictionary(),
                XmlHttpRequestStatusCodes = typeof(XmlHttpRequestStatusCodes).AsDictionary(),
                DatabaseDesignMappingTypes = typeof(Dorlavex.Constants.DatabaseDesign.MappingTypes).AsDictionary(),
                ColumnMappingsKey = Dorlavex.Constants.Sync.Constants.COLUMN_MAPPINGS_KEY,
                ResultDataType = typeof(ResultDataTypes).AsDictionary(),
                DorlavexConnectRunStatus = typeof(DorlavexConnectRunStatus).AsDictionary(),
                ConnectorApiMessages = typeof(ConnectorApiMessages).AsDictionary(),
                DesignerChangeLogType = typeof(DesignerChangeLogType).AsDictionary(),
                RollingHistory = typeof(RollingHistory).AsDictionary(),

                CRMActivityTypes = typeof(Dorlavex.CRM.Constants.CRMConstants.ActivityTypes).AsDictionary(),
                CRMContactTypes = typeof(Dorlavex.CRM.Constants.CRMConstants.ContactTypes).AsDictionary(),
                CRMCustomFieldTypes = typeof(CustomFieldTypes).AsDictionary(),
                CRMCustomisationRelatedEntities = typeof(CustomisationRelatedEntities).AsDictionary(),
                CRMCustomisationTypes = typeof(CustomisationTypes).AsDictionary(),
                CRMFilterTypes = typeof(Shared.Helpers.Filter.Types).AsDictionary(),
                CRMGroupingTypes = typeof(GroupingTypes).AsDictionary(),
                CRMIcons = CRMConstants.Icons,
                CRMPrefixes = typeof(Dorlavex.CRM.Constants.CRMConstants.Prefixes).AsDictionary(),
                CRMUpdateStatuses = typeof(CRMConstants.UpdateStatuses).AsDictionary(),
                CRMUpdateLogTitles = typeof(CRMConstants.UpdateLogTitles).AsDictionary(),

                DatabaseBuildStatus = typeof(DatabaseStatus).AsDictionary()
            };

            // For example, an object with one entry `A = 1` becomes `var _CONSTANTS={"A":1};
            // Object.freeze(_CONSTANTS);`. The freeze is shallow, so nested objects inside it stay
            // writable in the browser.
            string constantsJavaScriptExpr =
                "var _CONSTANTS=" +
                JsonConvert.SerializeObject(constantsObject) +
                "; Object.freeze(_CONSTANTS);";

            // `JavaScript` sends the string with a script content type so it can be loaded through
            // a script tag.
            return JavaScript(constantsJavaScriptExpr);
        }

        /// <summary>
        /// Returns values typed as `object`, so plain display strings and the two standard-name
        /// constants can share one map. The map is serialized as the `FinancialStatements` member
        /// of the constants script.
        /// </summary>
        private static Dictionary<string, object> FinancialStatementsAsDictionary()
        {
            return new Dictionary<string, object>
            {
                { "ProfitAndLoss", "Profit and Loss" },
                { "BalanceSheet", "Balance Sheet" },
                { "CashFlow", "Cash Flow" },
                { "TrialBalance", "Trial Balance" },
                { "FinancePAndLMode", "FinancePAndL" },
                { "FinanceBalanceSheetMode", "FinanceBalanceSheet" },
                { "FinanceCashFlowMode", "FinanceCashFlow" },
                { "FinanceTrialBalanceMode", "FinanceTrialBalance" },
                { "Account", "Account" },
                { "StandardDimensionNames" , Dorlavex.Constants.FinancialStatements.StandardDimensionNames},
                { "StandardStreamNames", Dorlavex.Constants.FinancialStatements.StandardStreamNames  }
            };
        }

        [HttpGet]
        public ActionResult Dashboards()
        {
            // The same "Index" view renders dashboards, databases and favourites. `ViewBag.Type`
            // tells it which list to show, and `ViewBag.Title` sets the localised heading.
            ViewBag.Type = "Dashboard";
            ViewBag.Title = LanguageResources.Language.Dashboards;

            return View("Index", master);
        }

        [HttpGet]
        public ActionResult Databases()
        {
            // Same shared view as `Dashboards`, switched to the database list by the "Database"
            // type value.
            ViewBag.Type = "Database";
            ViewBag.Title = LanguageResources.Language.Databases;

            return View("Index", master);
        }

        [HttpGet]
        public ActionResult Favourites()
        {
            // Same shared view again, with "Favourite" selecting the user's favourites list.
            ViewBag.Type = "Favourite";
            ViewBag.Title = LanguageResources.Language.Favourites;

            return View("Index", master);
        }

        [HttpPost]
        public JsonResult HideSplash()
        {
            try
            {
                // Reloads the current user from the tracked `Users` set so the change is persisted
                // by `SaveChanges`. `Single` throws if no row matches, and that lands in the catch
                // below.
                var user = master.Users.Single(u => u.ID == master.User.ID);
                user.ShowSplash = false;
                master.SaveChanges();

                var result = new { Success = true };

                return Json(result);
            }
            catch (Exception ex)
            {
                // Writes the URL, exception message, inner message (empty when there is none) and
                // browser name and version to the error log under the current username. The
                // returned log ID is sent to the client for reference.
                int logID = master.LogError(master.User.Username, "Exception",
                    string.Format("URL: {0}" +
                                    "\nException: {1}" +
                                    "\nInner Exception: {2}" +
                                    "\nBrowser: {3}",
                                    Request.Url,
                                    ex.Message,
                                    ex.InnerException == null ? "" : ex.InnerException.Message,
                                    Request.Browser.Browser + " " + Request.Browser.Version));

                // Failures still come back as JSON, with `Success = false`, rather than as an
                // error status, so the caller must check the flag.
                var result = new { Success = false, LogID = logID };

                return Json(result);
            }
        }

        [HttpGet]
        public async Task<ActionResult> Index()
        {
            // A home dashboard is used only when the user has an ID set, that ID still resolves
            // with `Find`, and the user is authorised for it. In every other case the normal home
            // page renders.
            Dashboard homeDashboard = null;
            if (master.User.HomeDashboardID.HasValue)
            {
                homeDashboard = master.Dashboards.Find(master.User.HomeDashboardID.Value);
            }

            if (homeDashboard != null && homeDashboard.IsAuthorised(master.User))
            {
                // Redirects to the dashboard's own Index action, so none of the home page setup
                // below runs.
                return RedirectToAction("Index", "Dashboard", new { ID = master.User.HomeDashboardID.Value });
            }

            // When the React home page check passes, its external assets are fetched and put into
            // the view. Otherwise both slots are set to empty strings, so the view always receives
            // string values.
            if (ExternalFrontendAssets.ReactHomepage.CanLoadReactHomepage.Check(FeatureFlagRepository.User_ReactHomePage))
            {
                // Load the external frontend assets
                var baseUrl = GetFrontendAssetsUrl.GetBaseUrlForPage(ExternalFrontendPages.HomePage);
                LoadedAssetContent frontendAssets = await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery { BaseUrl = baseUrl });
                ViewBag.Head = frontendAssets.Head;
                ViewBag.Body = frontendAssets.Body;
            }
            else
            {
                ViewBag.Head = string.Empty;
                ViewBag.Body = string.Empty;
            }

            // Lower-case "home" here, unlike the capitalised types used by the list pages, so
            // views comparing this value see a distinct string.
            ViewBag.Type = "home";
            ViewBag.Title = LanguageResources.Language.Home;

            return View(master);
        }

        [HttpGet]
        public ActionResult Information(int databaseID)
        {
            // `Single` throws when no database has this ID, before the authorisation check runs,
            // so a bad ID fails differently from an unauthorised one.
            var database = master.Databases.Single(d => d.ID == databaseID);

            if (!database.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);
            }

            if (!master.DatabaseIsReady(database))
            {
                throw new Exception(LanguageResources.Language.DatabaseIsUnavailable);
            }

            // Metadata comes from the shared cache keyed by database name and is generated on a
            // miss.
            var metadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

            // Builds one row per stream with its first and last dates as text in yyyy-MM-dd form.
            // A stream with no date gets an empty string, for example a stream with MaxDate
            // 2020-03-31 and no MinDate yields Min "" and Max "2020-03-31".
            var stats = new DataTable();
            stats.Columns.Add("Stream", typeof(string));
            stats.Columns.Add("Min", typeof(string));
            stats.Columns.Add("Max", typeof(string));

            foreach (var stream in metadata.Streams)
            {
                var row = stats.NewRow();
                row["Stream"] = stream.Name;
                row["Min"] = stream.MinDate.HasValue ? stream.MinDate.Value.ToString("yyyy-MM-dd") : "";
                row["Max"] = stream.MaxDate.HasValue ? stream.MaxDate.Value.ToString("yyyy-MM-dd") : "";
                stats.Rows.Add(row);
            }

            return PartialView(stats);
        }

        [HttpGet, AllowAnonymous]
        /// <summary>
        /// For dynamically generated messages.
        /// </summary>
        public ActionResult Resources()
        {
            // Renders `_Resources` on each request, with no output caching, unlike
            // `LangResources`.
            return PartialView("_Resources");
        }

        /// <summary>
        /// For static resource file that is precached.
        /// </summary>
        [OutputCache(Duration = int.MaxValue, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        [HttpGet, AllowAnonymous]
        public ActionResult LangResources()
        {
            // Same partial view as `Resources`, but cached in the browser indefinitely and varied
            // by every query parameter, so a changed query string is what produces a fresh copy.
            return PartialView("_Resources");
        }

        [HttpGet]
        public ActionResult Settings()
        {
            var user = master.User;

            // Password change is decided per user ID through the user authoriser rather than by a
            // profile setting.
            ViewBag.CanChangePassword = UserAuthoriser.UserCanChangeTheirOwnPassword(UserId.From(user.ID));
            var currentUser = AppContext.Master.User;
            // An application URL counts as present on cloud hosting, or when a non-empty URL is
            // configured.
            ViewBag.HasApplicationUrl = AppContext.IsOnCloud || !string.IsNullOrEmpty(AppContext.ApplicationUrl);
            ViewBag.CanReceiveBuildAlerts = ApplicationUser.HasProfileSetting("Administration_Databases");
            ViewBag.CanReceiveSyncAlerts = ApplicationUser.HasProfileSetting("Administration_Sync");

            // CRM options need both the user's CRM licence and the "DorlavexCRM" profile setting.
            ViewBag.IsCRMUser = currentUser.CRMLicence && ApplicationUser.HasProfileSetting("DorlavexCRM");
            // Email notification options show when the user may get build alerts or is a CRM user.
            // Sync alert rights alone do not turn this flag on.
            ViewBag.CanReceiveEmailNotifications = ViewBag.CanReceiveBuildAlerts || ViewBag.IsCRMUser;

            // Copies only the user-editable fields. The numeric ID is replaced by its global
            // identifier, so the page never carries the raw database key.
            var model = new SettingsModel
            {
                CRMAgendaNextRun = currentUser.CRMAgendaNextRun,
                CRMEmailMyAgenda = currentUser.CRMEmailMyAgenda,
                CRMEmailNotifications = currentUser.CRMEmailNotifications,
                Email = currentUser.Email,
                ID = currentUser.ID.ToGlobalId<UserId>(GlobalIdentifierLookup),
                Language = currentUser.Language,
                Mobile = currentUser.Mobile,
                Name = currentUser.Name,
                Phone = currentUser.Phone,
                ShowSplash = currentUser.ShowSplash,
                Timezone = currentUser.TimezoneOrDefault,
                Username = currentUser.Username,
                NotifyBuildFailures = currentUser.NotifyBuildFailures,
                NotifySyncFailures = currentUser.NotifySyncFailures
            };

            ViewBag.Master = master;
            ViewBag.ShowSSOSyncWarnings = AppContext.Master.SystemSettingsRepository.SyncSSOUsersEnabled;
            // Falls back to the literal "IDP name unavailable" when no identity provider display
            // name is configured.
            ViewBag.IDPDisplayName = AppContext.Master.SystemSettingsRepository.SAML_IDP_Display_Name ?? "IDP name unavailable";
            return View(model);
        }

        /// <summary>
        /// Model for both settings actions: filled from the current user for the GET and bound from
        /// the posted form for the POST. It implements the two user interfaces so it can be handed
        /// straight to `UpdateUserManagedSettings`.
        /// </summary>
        public class SettingsModel : IUserManagedSettings, IUserCommunication
        {
            public DateTime? CRMAgendaNextRun { get; set; }
            public TimeSpan? CRMEmailMyAgenda { get; set; }
            public bool CRMEmailNotifications { get; set; }
            public string Email { get; set; }
            /// <summary>
            /// A global identifier rather than the numeric key. The POST overwrites it before use,
            /// so a posted value has no effect.
            /// </summary>
            public GlobalIdentifier ID { get; set; }
            public string Language { get; set; }
            public string Mobile { get; set; }
            public string Name { get; set; }
            public bool NotifyBuildFailures { get; set; }
            public bool NotifySyncFailures { get; set; }
            public string Phone { get; set; }
            public bool ShowSplash { get; set; }
            /// <summary>
            /// Filled from `TimezoneOrDefault`, so it holds a value even when the user has never
            /// chosen a timezone.
            /// </summary>
            public string Timezone { get; set; }
            public string Username { get; set; }
        }

        [HttpPost]
        public JsonResult Settings(SettingsModel model)
        {
            try
            {
                // Replaces the posted ID with the signed-in user's own ID, so the update always
                // applies to the current user whatever the form sent.
                model.ID = AppContext.Master.User.ID.ToGlobalId<UserId>(GlobalIdentifierLookup);
                AppContext.Master.Users.UpdateUserManagedSettings(LookupUserId(model.ID, GlobalIdentifierLookup), model);

                // An empty or missing language becomes null. The language cookie is then built
                // from null, and the reload check compares against null.
                string newLanguage = string.IsNullOrEmpty(model.Language) ? null : model.Language;
                string currentLanguage = LanguageHelper.GetCurrentCulture();
                // Asks the page to reload whenever the chosen language differs from the current
                // culture. For example, current "en-GB" with a cleared selection gives null, which
                // differs, so `Reload` is true.
                var shouldReload = currentLanguage != newLanguage;
                // The cookie is added on every successful save, even when the language has not
                // changed.
                Response.Cookies.Add(LanguageCookie.CreateLanguageCookie(newLanguage));

                var result = new { Reload = shouldReload };

                return Json(result);
            }
            catch (NotValidException exc)
            {
                // Only the first validation message is returned, with its property name and
                // translated text. Any further messages in the report are dropped.
                var msg = exc.Report.Messages.First();
                return InvalidResult(msg.Property, MessagesTranslator.Translate(msg.Value));
            }
            catch (Exception ex)
            {
                // This text is Entity Framework's standard update failure message. Its inner
                // exception holds the actual database error, so that is what gets returned.
                if(ex.Message == "An error occurred while updating the entries. See the inner exception for details.")
                {
                    return ExceptionResult(ex.InnerException);
                }
                // Every other failure is returned through `ExceptionResult` unchanged.
                return ExceptionResult(ex);
            }
        }
    }
}
