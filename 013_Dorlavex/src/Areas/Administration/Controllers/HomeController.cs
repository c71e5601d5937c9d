/*
 * Serves the administration area's pages and the JSON endpoints behind them. Page actions check a
 * permission first. Then most of them build a StandardViewModel (script and stylesheet bundles,
 * body classes and KeyValues for client script) and render it through STANDARD_VIEW_NAME, while
 * the rest pass master to a view named after the action. Grid actions load rows into an in-memory
 * DataTable, attach per-column formatters that emit HTML, and hand the table and the client's
 * request to Extensions.Table.Process, whose result is returned as JSON. The Configuration POST
 * runs its checks in a fixed order and returns at the first failure. Only when every check passes
 * does it copy every submitted key into master and save once. Dependencies arrive through the
 * constructor and sit in get-only properties, beside master, AppContext and the
 * Authorise/InvalidResult/ExceptionResult helpers inherited from BaseController.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Areas.Administration.Controllers.HomeControllerHelpers;
using Dorlavex.Areas.Administration.Controllers.HomeControllerHelpers.ConfigValidation;
using Dorlavex.Areas.Administration.ViewModels;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Licencing;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Smtp;
using Dorlavex.Models.CRM;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security;
using Dorlavex.Security.AntiForgery;
using Dorlavex.ViewModels;
using Shared.Email;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Logging;
using Shared.Security.Signing;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.Administration.Controllers {
    public class HomeController : BaseController {
        /// <summary>
        /// Stores each injected dependency in the get-only property of the same role. Nothing is
        /// checked for null here, so a null argument only shows up when an action touches that
        /// property.
        /// </summary>
        public HomeController(Dorlavex.SharedModels.IAuthorisationRequestor authorisationRequestor,
            Dorlavex.Master.Contexts.ICalendarContext calendarContext,
            Dorlavex.Master.Authorisers.Databases.IDatabaseAuthoriser databaseAuthoriser,
            Dorlavex.Master.Contexts.IDefinedPeriodContext definedPeriodContext,
            Dorlavex.Master.Licencing.ILicenceHelper licenceHelper,
            Dorlavex.Master.Contexts.ILicenceSettingContext licenceSettings,
            Dorlavex.Master.Contexts.ISettingContext settingContext,
            Dorlavex.Master.Repositories.ISystemSettingRepository systemSettingsRepository,
            Dorlavex.Master.Authorisers.IUserAuthoriser usersAuthoriser,
            Dorlavex.Master.Contexts.IWorkingDayContext workingDayContext,
            Dorlavex.Master.Contexts.IDashboardContext dashboardContext,
            Dorlavex.Master.Contexts.IFavouriteContext favouriteContext,
            Dorlavex.Master.Contexts.IFolderContext folderContext,
            Dorlavex.Master.Contexts.IDatabaseRepository databaseRepository,
            Dorlavex.Identity.IGlobalIdentifierLookup globalIdentifierLookup,
            Dorlavex.Master.Contexts.IUserContext userContext,
            Dorlavex.Master.Connectors.Permissions.IConnectorPermissions connectorPermissions,
            Dorlavex.Master.Contexts.Interfaces.ICustomPeriodTypeContext customPeriodTypeContext) {
            AuthorisationRequestor = authorisationRequestor;
            this.Calendar = calendarContext;
            this.DatabaseAuthoriser = databaseAuthoriser;
            this.DefinedPeriodContext = definedPeriodContext;
            this.LicenceHelper = licenceHelper;
            this.LicenceSettings = licenceSettings;
            this.SystemSettingsRepository = systemSettingsRepository;
            this.SettingContext = settingContext;
            this.UsersAuthoriser = usersAuthoriser;
            this.WorkingDay = workingDayContext;
            this.DashboardContext = dashboardContext;
            this.FavouriteContext = favouriteContext;
            this.FolderContext = folderContext;
            this.DatabaseRepository = databaseRepository;
            this.GlobalIdentifierLookup = globalIdentifierLookup;
            this.UserContext = userContext;
            this.ConnectorPermissions = connectorPermissions;
            this.CustomPeriodTypeContext = customPeriodTypeContext;
        }

        /// <summary>
        /// Assigns only the custom period type context and the database repository. Every other
        /// get-only property keeps its default null on an instance built this way.
        /// </summary>
        public HomeController(Dorlavex.Master.Contexts.Interfaces.ICustomPeriodTypeContext customPeriodTypeContext,
            Dorlavex.Master.Contexts.IDatabaseRepository databaseRepository) {
            this.CustomPeriodTypeContext = customPeriodTypeContext;
            this.DatabaseRepository = databaseRepository;
        }

        /// <summary>
        /// Answers named permission checks ("Administration_...") and the super and privileged user
        /// checks used by several actions.
        /// </summary>
        private Dorlavex.SharedModels.IAuthorisationRequestor AuthorisationRequestor { get; }

        private Dorlavex.Master.Contexts.ICalendarContext Calendar { get; }

        private Dorlavex.Master.Authorisers.Databases.IDatabaseAuthoriser DatabaseAuthoriser { get; }

        private Dorlavex.Master.Contexts.IDefinedPeriodContext DefinedPeriodContext { get; }

        private Dorlavex.Master.Licencing.ILicenceHelper LicenceHelper { get; }

        /// <summary>
        /// Supplies both the licence totals (Licence_*_Count) and the counts still available.
        /// Environment and Users combine the two.
        /// </summary>
        private Dorlavex.Master.Contexts.ILicenceSettingContext LicenceSettings { get; }

        private Dorlavex.Master.Contexts.ISettingContext SettingContext { get; }

        private Dorlavex.Master.Repositories.ISystemSettingRepository SystemSettingsRepository { get; }

        private Dorlavex.Master.Authorisers.IUserAuthoriser UsersAuthoriser { get; }

        private Dorlavex.Master.Contexts.IWorkingDayContext WorkingDay { get; }

        private Dorlavex.Master.Contexts.IDashboardContext DashboardContext { get; }

        private Dorlavex.Master.Contexts.IFavouriteContext FavouriteContext { get; }

        private Dorlavex.Master.Contexts.IFolderContext FolderContext { get; }

        private Dorlavex.Master.Contexts.IDatabaseRepository DatabaseRepository { get; }

        private Dorlavex.Identity.IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        private Dorlavex.Master.Contexts.IUserContext UserContext { get; }

        private Dorlavex.Master.Connectors.Permissions.IConnectorPermissions ConnectorPermissions { get; }

        private Dorlavex.Master.Contexts.Interfaces.ICustomPeriodTypeContext CustomPeriodTypeContext { get; }

        /// <summary>
        /// Lists every calendar with the earliest and latest working day recorded for it. Rows are
        /// built in memory and sorted by Name unless the client asked for another column.
        /// </summary>
        [HttpPost]
        public JsonResult CalendarGrid(Extensions.Table.Request request) {
            this.Authorise("WorkingDays");

            // Captured once so the Start and End formatters below can use it when Process runs
            // them later.
            var providedTimeZone = master.User.TimeZoneInfo;

            var dt = new System.Data.DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Start", typeof(DateTime));
            dt.Columns.Add("End", typeof(DateTime));

            foreach (var calendar in this.Calendar.GetAll()) {
                var dr = dt.NewRow();
                dr["ID"] = calendar.ID;
                dr["Name"] = calendar.Name;
                var startAndEndDates = this.WorkingDay.GetStartAndEndDateForCalendar(calendar.ID);
                // Both bounds must exist. If either is missing, both cells stay DBNull and the
                // formatters render them as empty text.
                if (startAndEndDates.Min.HasValue && startAndEndDates.Max.HasValue) {
                    dr["Start"] = startAndEndDates.Min;
                    dr["End"] = startAndEndDates.Max;
                }
                dt.Rows.Add(dr);
            }

            if (string.IsNullOrEmpty(request.SortColumn))
                request.SortColumn = "Name";

            // KeyField names the column that identifies each row.
            var table = new Extensions.Table(dt, false) {
                TimeZoneInfo = master.User.TimeZoneInfo,
                KeyField = "ID"
            };

            // Single throws if the column is absent, so these names must match the columns added
            // to dt above.
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            // Turns the name into a link to the WorkingDays Index page for that calendar's ID. The
            // name is HTML-encoded because it is concatenated straight into markup.
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) => {
                string url = Url.Action("Index", "WorkingDays", new { id = (int)row["ID"] });

                return "<a href='" + url + "'>" + HttpUtility.HtmlEncode((string)row["Name"]) + "</a>";
            };

            table.Columns.Single(c => c.Name == "Start").Formatter = (row, _name) => {
                // Guards the cast below: calendars without a working day range keep DBNull here,
                // and casting that to DateTime would throw.
                if (row["Start"] is DBNull)
                    return "";

                return ((DateTime)row["Start"]).ToDorlavexDateString(providedTimeZone, null);
            };

            table.Columns.Single(c => c.Name == "End").Formatter = (row, _name) => {
                if (row["End"] is DBNull)
                    return "";

                return ((DateTime)row["End"]).ToDorlavexDateString(providedTimeZone, null);
            };

            // Titles are set after the formatters. Formatters and titles are looked up by the
            // DataTable column name, which stays the untranslated key.
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Language.Name;
            table.Columns.Single(c => c.Name == "Start").Title = LanguageResources.Language.Start;
            table.Columns.Single(c => c.Name == "End").Title = LanguageResources.Language.End;

            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Renders the configuration form with master as its model after checking the
        /// "Configuration" permission.
        /// </summary>
        public ActionResult Configuration() {
            this.Authorise("Configuration");
            return this.View(this.master);
        }

        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Configuration(Dictionary<string, string> Values) {
            try {
                this.AuthorisationRequestor.Authorise("Administration_Configuration");
                // The response is non-null only when isValid is false. It already holds either the
                // field errors or the not-authorised error built by ValidateLicenceInputs.
                var (isValid, response) = this.ValidateLicenceInputs(Values);
                if (!isValid) {
                    return response;
                }

                // Hands the whole dictionary to ConfigValidator. On failure, ErrorProperty names
                // the field the client should highlight.
                var configValidationResult = new ConfigValidator().Handle(
                    new ConfigValidationCommand { Values = Values });
                if (!configValidationResult.Success) {
                    return this.InvalidResult(
                        configValidationResult.ErrorProperty,
                        configValidationResult.ErrorMessage);
                }

                if (!IsEmptyOrValidURL(Values.ValueOrDefault("MarketingPanelImageURL"))) {
                    return this.InvalidResult("MarketingPanelImageURL", "Value must be empty or a valid URL.");
                }

                if (!IsEmptyOrValidURL(Values.ValueOrDefault("MarketingPanelTargetURL"))) {
                    return this.InvalidResult("MarketingPanelTargetURL", "Value must be empty or a valid URL.");
                }

                // Runs only when the stored setting is currently on and the posted value is
                // "false" in any letter case. Switching external links off then needs the extra
                // "Administration_Settings" permission and clears them from dashboards and
                // favourites.
                if (
                    this.SystemSettingsRepository.External_Links &&
                    Values.ValueOrDefault("ExternalLinks") != null &&
                    Values.ValueOrDefault("ExternalLinks").ToLower() == "false") {
                    this.AuthorisationRequestor.Authorise("Administration_Settings");
                    this.DashboardContext.RemoveExternalLinks(null);
                    this.FavouriteContext.RemoveExternalLinks(null);
                }

                // Read now but only checked after the URL checks further down.
                string samlIdPX509Cert = Values.ValueOrDefault("SAML_IDPX509Cert");
                // Rejects SAMLForced "true" while SAMLEnabled is "false". The ?. makes a missing
                // key compare as null, so the check is skipped when SAMLEnabled is not posted.
                if (Values.ValueOrDefault("SAMLEnabled")?.ToLower() == "false") {
                    if (Values.ValueOrDefault("SAMLForced")?.ToLower() == "true")
                        return this.InvalidResult("SAMLForced", LanguageResources.Language.Invalid);
                }

                // With SAML on, the IdP entity ID and sign-on URL are required, and the URL must
                // be an absolute http or https address. ExternalURL is required too, except when
                // Cloudy.Is holds.
                if (Values.ValueOrDefault("SAMLEnabled")?.ToLower() == "true") {
                    if (string.IsNullOrEmpty(Values.ValueOrDefault("SAML_IDPEntityID"))) {
                        return this.InvalidResult("SAML_IDPEntityID", LanguageResources.Language.Required);
                    }

                    if (string.IsNullOrEmpty(Values.ValueOrDefault("SAML_IDPSingleSignOnServiceUrl"))) {
                        return this.InvalidResult("SAML_IDPSingleSignOnServiceUrl", LanguageResources.Language.Required);
                    }

                    if (!IsValidURL(Values.ValueOrDefault("SAML_IDPSingleSignOnServiceUrl"))) {
                        return this.InvalidResult("SAML_IDPSingleSignOnServiceUrl", LanguageResources.Language.Invalid);
                    }

                    if (!Dorlavex.Models.Master.Cloudy.Is) {
                        if (string.IsNullOrEmpty(Values.ValueOrDefault("ExternalURL"))) {
                            return this.InvalidResult("ExternalURL", LanguageResources.Language.Required);
                        }

                        if (!IsValidURL(Values.ValueOrDefault("ExternalURL"))) {
                            return this.InvalidResult("ExternalURL", LanguageResources.Language.Invalid);
                        }
                    }
                    else {
                        if (!IsEmptyOrValidURL(Values.ValueOrDefault("ExternalURL"))) {
                            return this.InvalidResult("ExternalURL", "Value must be empty or a valid URL.");
                        }
                    }
                }
                else {
                    if (!IsEmptyOrValidURL(Values.ValueOrDefault("ExternalURL"))) {
                        return this.InvalidResult("ExternalURL", "Value must be empty or a valid URL.");
                    }
                }

                // The certificate is checked whenever one is posted, whether or not SAML is
                // enabled. A blank value skips the check.
                if (!string.IsNullOrEmpty(samlIdPX509Cert) && !new PEMEncodedX509Cert(samlIdPX509Cert).IsValid) {
                    return this.InvalidResult("SAML_IDPX509Cert", LanguageResources.Language.InvalidX509Certificate);
                }

                // A non-empty template name must belong to an existing user. That user cannot be
                // the Username.Dorlavex account or hold the "Partner" licence.
                string providedDefaultUserTemplate = Values.ValueOrDefault("DefaultUserTemplate");
                if (providedDefaultUserTemplate != null && !string.IsNullOrEmpty(providedDefaultUserTemplate)) {
                    if (!this.UserContext.DoesUserExistByUsername(providedDefaultUserTemplate)) {
                        return this.InvalidResult("DefaultUserTemplate", "Value must be an existing user");
                    }

                    // Safe to load after the existence check just above; the lookup is by the same
                    // username.
                    var user = this.UserContext.WithoutAuth_GetByUserName(providedDefaultUserTemplate);
                    // The stored username is wrapped in Username.From before comparison, so the
                    // check goes through that type's equality rather than plain string comparison.
                    if (Dorlavex.Master.Values.Username.From(user.Username) == Dorlavex.Master.Values.Username.Dorlavex) {
                        return this.InvalidResult("DefaultUserTemplate", "Value can't be Dorlavex user");
                    }

                    if (user.DorlavexLicence == "Partner") {
                        return this.InvalidResult("DefaultUserTemplate", "Value can't be user with Partner licence");
                    }
                }

                // Copies every posted key, licence fields included, into master. The ExternalLinks
                // key needs "Administration_Settings" whatever its value. If that check throws,
                // SaveChanges is never reached and the catch returns the error.
                foreach (var value in Values) {
                    if (value.Key == "ExternalLinks") {
                        this.AppContext.Master.Authorise("Administration_Settings");
                    }
                    this.master[value.Key] = value.Value;
                }
                // One SaveChanges call persists all the assignments made in the loop together.
                this.master.SaveChanges();
                // An empty JSON object is the success signal; every failure path above returns
                // InvalidResult or ExceptionResult instead.
                return this.Json(new { });
            }
            catch (Exception e) {
                return this.ExceptionResult(e);
            }
        }

        /// <summary>
        /// Only a privileged user may open this page. The view model carries the bundles for the
        /// custom actions script and the shared schedule script.
        /// </summary>
        public ActionResult CustomActions() {
            this.AuthorisationRequestor.AuthorisePrivilegedUser();

            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.CustomActions,
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-customActions");
            viewModel.ScriptBundleNames.Add("shared-schedule-js2");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Lists custom period types, sorted by ID unless the client chose a column. The ID column
        /// is hidden, and the name links to the CustomPeriodType Index page.
        /// </summary>
        [HttpPost]
        public JsonResult CustomPeriodTypeGrid(Extensions.Table.Request request) {
            this.Authorise("CustomPeriodTypes");

            var dt = new System.Data.DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));

            foreach (var customPeriodType in this.CustomPeriodTypeContext.AsEnumerable()) {
                var dr = dt.NewRow();
                dr["ID"] = customPeriodType.ID;
                dr["Name"] = customPeriodType.Name;
                dt.Rows.Add(dr);
            }

            if (string.IsNullOrEmpty(request.SortColumn))
                request.SortColumn = "ID";

            var table = new Extensions.Table(dt, false) { KeyField = "ID" };
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) => {
                string url = Url.Action("Index", "CustomPeriodType", new { id = (int)row["ID"] });

                // The name is HTML-encoded before it goes into the anchor. The URL comes from
                // Url.Action.
                return string.Format("<a href='{0}'>{1}</a>", url, HttpUtility.HtmlEncode((string)row["Name"]));
            };

            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Language.Name;
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;

            return Json(table.Process(dt, request));
        }

        public ActionResult CustomPeriodTypes() {
            this.Authorise("CustomPeriodTypes");
            return this.View();
        }

        /// <summary>
        /// The ConnectorPermissions.CanRun check replaces a named permission here; failing it
        /// throws NotAuthorisedException.
        /// </summary>
        public ActionResult DorlavexConnects() {
            if (!this.ConnectorPermissions.CanRun) {
                throw new NotAuthorisedException();
            }

            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.DorlavexConnects,
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-dorlavexConnects");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Besides the bundles, the page receives the dashboard folders and dashboard owners as
        /// KeyValues for its client script.
        /// </summary>
        public ActionResult Dashboards() {
            this.DashboardContext.AuthoriseAdministrativeRead();

            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Dashboards,
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-dashboards");
            viewModel.ScriptBundleNames.Add("shared-subscriptions-js2");

            // Select is deferred, so folders and owners are only enumerated when the view model is
            // serialised, not at this line.
            var folders = this.FolderContext
                .GetAllForDashboards()
                .Select(f => new { id = f.ID, name = f.Name });
            viewModel.KeyValues.Add("folders", folders);

            // Owner IDs are converted through GlobalIdentifierLookup, so the client receives
            // global user identifiers rather than the numeric IDs.
            var owners = this.AppContext.Master.Users
                .GetAllDashboardOwners()
                .Select(u => new { id = this.GlobalIdentifierLookup.ToGlobalId<Identity.UserId>(u.ID), name = u.Name });
            viewModel.KeyValues.Add("owners", owners);
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            viewModel.StylesheetBundleNames.Add("administration-home-dashboards");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Returns the database dialogs partial with master as its model. Databases renders it into
        /// a string through Capture.
        /// </summary>
        public ActionResult DatabaseDialogs() {
            return this.PartialView("DatabaseDialogs", this.master);
        }

        public ActionResult Databases() {
            this.DatabaseAuthoriser.AuthoriseReadAll();
            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Databases,
            };
            viewModel.ScriptBundleNames.Add("models-schedule");
            viewModel.ScriptBundleNames.Add("views-administration-home-databases");
            viewModel.ScriptBundleNames.Add("shared-schedule-js2");
            viewModel.StylesheetBundleNames.Add("administration-home-databases");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");
            // Capture renders the partial for the current controller context. The resulting HTML
            // string travels in KeyValues so the client script can insert it.
            viewModel
                .KeyValues
                .Add("databaseDialogsHtml", this.DatabaseDialogs().Capture(this.ControllerContext));

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Super users only. Builds a licence usage summary and decides whether connection details
        /// are shown. Usage per licence type is total minus available: a total of 10 with 3
        /// available shows "Full: 7/10".
        /// </summary>
        public ActionResult Environment() {
            this.AuthoriseIsSuper();

            int licence_Count = this.LicenceSettings.GetAvailableFullLicencesCount();
            int licence_Count2 = this.LicenceSettings.Licence_Count;
            int licence_Viewer_Count = this.LicenceSettings.GetAvailableViewerLicencesCount();
            int? licence_Viewer_Count2 = this.LicenceSettings.Licence_Viewer_Count;
            int licence_CRM_Count = this.LicenceSettings.GetAvailableCRMLicencesCount();
            int? licence_CRM_Count2 = this.LicenceSettings.Licence_CRM_Count;
            int licence_Rebates_Count = this.LicenceSettings.GetAvailableRebatesLicencesCount();
            int? licence_Rebates_Count2 = this.LicenceSettings.Licence_Rebates_Count;
            string str = $"{LanguageResources.Language.Full}: {licence_Count2 - licence_Count}/{licence_Count2}";
            // Viewer, CRM and Rebates entries appear only when their totals have a value. The Full
            // entry is always present.
            if (licence_Viewer_Count2.HasValue) {
                str += $", {LanguageResources.Language.Viewer}: {licence_Viewer_Count2 - licence_Viewer_Count}/{licence_Viewer_Count2}";
            }

            if (licence_CRM_Count2.HasValue) {
                str += $", {LanguageResources.Language.CRM}: {licence_CRM_Count2 - licence_CRM_Count}/{licence_CRM_Count2}";
            }

            if (licence_Rebates_Count2.HasValue) {
                str += $", {LanguageResources.Language.Rebates}: {licence_Rebates_Count2 - licence_Rebates_Count}/{licence_Rebates_Count2}";
            }

            this.ViewBag.LicenceUsage = str;
            this.ViewBag.ShowConnectionDetails = true;
            this.ViewBag.MasterConnectionString = DorlavexMaster.SqlConnectionString();
            this.ViewBag.CRMConnectionString = DorlavexCRM.SqlConnectionString();
            this.ViewBag.SyncConnectionString = DorlavexSync.SqlConnectionString();
            // Starts as true and stays true unless Cloudy.Is holds and the current user is not
            // IsDorlavex. For example, a cloud deployment with an ordinary administrator ends up
            // false.
            this.ViewBag.ShowConnectionDetails &= !Cloudy.Is || this.master.User.IsDorlavex;
            return this.View(this.master);
        }

        /// <summary>
        /// The view model comes from StandardViewModelFactory instead of the StandardViewModel
        /// constructor used elsewhere. Databases, folders and owners are then added as KeyValues
        /// for the favourites script.
        /// </summary>
        public ActionResult Favourites() {
            this.FavouriteContext.AuthoriseAdministrativeRead();

            var viewModel = new StandardViewModelFactory(this.AppContext, this.IsUserSignedIn)
                .CreateDefaultBundleViewModelWithPermissions(LanguageResources.Language.Favourites);

            var databases = this.DatabaseRepository.GetAllForFavourites()
                .Select(d => new { id = d.ID, title = d.Title });
            viewModel.KeyValues.Add("databases", databases);

            var folders = this.FolderContext.GetAllForFavourites()
                .Select(f => new { id = f.ID, name = f.Name });
            viewModel.KeyValues.Add("folders", folders);

            var owners = this.AppContext.Master.Users.GetAllFavouriteOwners()
                .Select(u => new { id = this.GlobalIdentifierLookup.ToGlobalId<Identity.UserId>(u.ID), name = u.Name });
            viewModel.KeyValues.Add("owners", owners);

            viewModel.ScriptBundleNames.Add("views-administration-home-favourites");
            viewModel.ScriptBundleNames.Add("shared-subscriptions-js2");

            viewModel.StylesheetBundleNames.Add("administration-home-favourites");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Lists folders, optionally filtered by Name as a case-insensitive substring. An empty or
        /// null Name keeps every folder. Each row counts the folder's shared users, favourites and
        /// dashboards.
        /// </summary>
        [HttpPost]
        public JsonResult FolderGrid(Extensions.Table.Request request, string Name) {
            this.Authorise("Folders");

            var dt = new System.Data.DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Allows Posts", typeof(bool));
            dt.Columns.Add("No. Shared Users", typeof(int));
            dt.Columns.Add("No. Favourites", typeof(int));
            dt.Columns.Add("No. Dashboards", typeof(int));

            foreach (var folder in this.master.Folders) {
                if (!string.IsNullOrEmpty(Name) && !folder.Name.ToLower().Contains(Name.ToLower())) {
                    continue;
                }

                var dr = dt.NewRow();
                dr["ID"] = folder.ID;
                // The name is stored already HTML-encoded, so the Name formatter below writes it
                // into markup unchanged.
                dr["Name"] = HttpUtility.HtmlEncode(folder.Name);
                // When CanAcceptPost is null the cell stays DBNull. In the formatter's
                // string.Format, DBNull renders as an empty string, so data-post is empty.
                if (folder.CanAcceptPost.HasValue) {
                    dr["Allows Posts"] = folder.CanAcceptPost;
                }

                dr["No. Shared Users"] = folder.UserFolders.Count;
                dr["No. Favourites"] = folder.Favourites.Count;
                dr["No. Dashboards"] = folder.Dashboards.Count;

                dt.Rows.Add(dr);
            }

            if (string.IsNullOrEmpty(request.SortColumn))
                request.SortColumn = "Name";

            var table = new Extensions.Table(dt, false) { KeyField = "ID" };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            // The anchor has no href. It only carries data-id, data-name and data-post attributes
            // for the client script to act on.
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) => string.Format(
                "<a data-id='{0}' data-name = '{1}' data-post='{2}'>{3}</a>",
                row["ID"],
                (string)row["Name"],
                row["Allows Posts"],
                (string)row["Name"]);

            table.Columns.Single(c => c.Name == "ID").Title = LanguageResources.Language.ID;
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Language.Name;
            table.Columns.Single(c => c.Name == "Allows Posts").Title = LanguageResources.Language.AllowPosts;
            table.Columns.Single(c => c.Name == "No. Shared Users").Title = LanguageResources.Language.NoSharedUsers;
            table.Columns.Single(c => c.Name == "No. Favourites").Title = LanguageResources.Language.NoFavourites;
            table.Columns.Single(c => c.Name == "No. Dashboards").Title = LanguageResources.Language.NoDashboards;

            return Json(table.Process(dt, request));
        }

        public ActionResult Folders() {
            this.Authorise("Folders");
            return this.View(this.master);
        }

        /// <summary>
        /// Lacking "Administration_Logs" throws NotAuthenticatedException, not the
        /// NotAuthorisedException used by the other actions.
        /// </summary>
        public ActionResult Logs() {
            if (!this.AuthorisationRequestor.IsAuthorised("Administration_Logs"))
                throw new NotAuthenticatedException();

            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Logs
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-logs");

            viewModel.StylesheetBundleNames.Add("administration-home-logs");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        [HttpGet]
        public JsonResult NonExistingLDAPusernames() {
            try {
                this.Authorise();
                var ldap = new LDAP(this.master);
                var result = ldap.GetLDAPUsernamesNotInMaster(this.AppContext.Master);

                return this.Json(new { ldapNames = result }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e) {
                return this.ExceptionResult(e);
            }
        }

        /// <summary>
        /// Builds only the page shell: title, the profiles script bundle and the standard body
        /// classes.
        /// </summary>
        public ActionResult Profiles() {
            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Profiles
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-profiles");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Builds only the page shell: title, the settings script and stylesheet bundles and the
        /// standard body classes.
        /// </summary>
        public ActionResult Settings() {
            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Settings,
            };
            viewModel.ScriptBundleNames.Add("views-administration-home-settings");
            viewModel.StylesheetBundleNames.Add("administration-home-settings");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Super users only. The usage page gets the schedule model bundle together with its own
        /// script and stylesheet.
        /// </summary>
        public ActionResult Usage() {
            if (!this.AuthorisationRequestor.IsSuperUser()) {
                throw new NotAuthorisedException();
            }

            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Usage
            };

            viewModel.ScriptBundleNames.Add("models-schedule");
            viewModel.ScriptBundleNames.Add("views-administration-home-usage");

            viewModel.StylesheetBundleNames.Add("administration-home-usage");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        /// <summary>
        /// Requires read access to all sync sources. The stored sync download URL is passed to the
        /// client through KeyValues.
        /// </summary>
        public ActionResult SyncSources() {
            this.AppContext.Master.SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseRead();
            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.SyncSources,
            };
            viewModel.KeyValues.Add("syncDownloadUrl", this.SystemSettingsRepository.Sync_Download_URL);
            viewModel.ScriptBundleNames.Add("views-administration-home-syncSources");
            viewModel.ScriptBundleNames.Add("shared-dialog-js2");
            viewModel.StylesheetBundleNames.Add("administration-home-syncSources");
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        [HttpPost]
        public JsonResult TestLDAP(string LDAPConnectionString, string LDAPUsername, string LDAPPassword, string LDAPGroup) {
            try {
                this.Authorise();
                LDAP ldapsecquery = new LDAP(LDAPConnectionString, LDAPUsername, LDAPPassword, LDAPGroup);
                var listUsernames = ldapsecquery.GetUsernames();

                return this.Json(new { data = listUsernames });
            }
            catch (Exception e) {
                return this.ExceptionResult(e);
            }
        }

        [HttpPost]
        public JsonResult TestSMTP(SmtpSettings smtp, string toAddress, bool useStoredPassword = false) {
            this.Authorise();

            // When set, the stored SMTP password replaces whatever password was posted, before the
            // validity check runs.
            if (useStoredPassword) {
                smtp.Password = this.SystemSettingsRepository.SMTP_Password;
            }

            if (!smtp.IsValid) {
                return this.Json(new { success = false, msg = "SMTP settings are not valid." });
            }

            var message = new SmtpMessageFactory(smtp).CreateMessage(toAddress,
                "Test By Dorlavex", @"This is a test email by Dorlavex.", true);

            // Set after the message is built but before SmtpSender is created, so the sender sees
            // the stored legacy flag.
            smtp.UseLegacySmtpLibrary = this.SystemSettingsRepository.Legacy_SMTP;
            try {
                var sender = new SmtpSender(smtp); sender.Send(message);
            }
            catch (Exception e) {
                return this.Json(new { success = false, msg = e.Message });
            }

            return this.Json(new { success = true });
        }

        /// <summary>
        /// Needs the right to administer at least some users. Fills KeyValues with everything the
        /// users page script needs: databases with their shared periods, groups, territories and
        /// teams, licence totals and availability, configuration flags, and the rendered dialogs
        /// HTML.
        /// </summary>
        public ActionResult Users() {
            UsersAuthoriser.AuthoriseCanAdministerSomeUsers();
            var viewModel = new StandardViewModel(this.AppContext, true, true, false) {
                PageTitle = LanguageResources.Language.Users
            };

            viewModel.StylesheetBundleNames.Add("administration-home-users");
            viewModel.ScriptBundleNames.Add("models-queryXml");
            viewModel.ScriptBundleNames.Add("views-shared-query");
            viewModel.ScriptBundleNames.Add("views-administration-home-users");
            viewModel.ScriptBundleNames.Add("administration-home-users-js2");

            // Databases are ordered by title and each one's defined periods by name. The query is
            // deferred until serialisation, at which point IsDatabaseReady and
            // FindDatabaseDefinedPeriods run once per database.
            var databases = this.DatabaseRepository.GetAll_Mini(false)
                .Select(d => new {
                    id = d.ID,
                    title = d.Title,
                    isSplitEnabled = !this.DatabaseRepository.IsDatabaseReady(d.ID),
                    periodNames = this.DefinedPeriodContext
                        .FindDatabaseDefinedPeriods(d.ID)
                        .Select(dp => new { id = dp.ID, name = dp.Name })
                        .OrderBy(dp => dp.name)
                })
                .OrderBy(d => d.title);

            // One call yields groups, territories and teams. They feed both the dialogs partial
            // and the KeyValues below.
            var (groups, territories, teams) = this.AppContext.Master.Users.GetGroupsTerritoriesTeamsForAdministration();
            viewModel.KeyValues.Add("availableFullLicencesCount", this.LicenceSettings.GetAvailableFullLicencesCount());
            viewModel
                .KeyValues
                .Add("availableViewerLicencesCount", this.LicenceSettings.GetAvailableViewerLicencesCount());
            viewModel.KeyValues.Add("availableCRMLicencesCount", this.LicenceSettings.GetAvailableCRMLicencesCount());
            viewModel
                .KeyValues
                .Add("availableRebatesLicencesCount", this.LicenceSettings.GetAvailableRebatesLicencesCount());
            viewModel.KeyValues.Add("databases", databases);
            viewModel.KeyValues.Add("dialogsHtml", this.UsersDialogs(groups, territories, teams).Capture(this.ControllerContext));
            viewModel.KeyValues.Add("groups", groups);
            viewModel.KeyValues.Add("isLDAPConfigured", this.SystemSettingsRepository.IsLDAPConfigured);
            viewModel.KeyValues.Add("isLicenceKeyValid", this.LicenceSettings.IsLicenceKeyValid());
            viewModel.KeyValues.Add("isSMTPConfigured", this.SystemSettingsRepository.IsSMTPConfigured);
            viewModel.KeyValues.Add("territories", territories);
            viewModel.KeyValues.Add("teams", teams);
            viewModel.KeyValues.Add("totalFullLicencesCount", this.LicenceSettings.Licence_Count);
            viewModel.KeyValues.Add("totalViewerLicencesCount", this.LicenceSettings.Licence_Viewer_Count);
            viewModel.KeyValues.Add("totalCRMLicencesCount", this.LicenceSettings.Licence_CRM_Count);
            viewModel.KeyValues.Add("totalRebatesLicencesCount", this.LicenceSettings.Licence_Rebates_Count);
            viewModel.KeyValues.Add("samlForced", this.SystemSettingsRepository.Enhanced_Saml_Security);
            viewModel.BodyClasses.Add("loading-overlay");
            viewModel.BodyClasses.Add("flex-fill-with-controls");

            return this.View(STANDARD_VIEW_NAME, viewModel);
        }

        [HttpPost]
        public JsonResult UsersDatabaseGrid(Extensions.Table.Request request, string group, string territory, string name, int? databaseID, string filter) {
            this.Authorise();

            var dt = new System.Data.DataTable();
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("Name", typeof(string));

            // Keeps the sort column as the client sent it. The loop below may remap
            // request.SortColumn, and the original is put back on the response.
            var sortColumn = request.SortColumn;

            this.master.ReadyDatabaseIDs();
            foreach (var dba in this.master.Databases) {

                if (databaseID != null && databaseID != dba.ID) {
                    continue;
                }

                var isReady = this.master.DatabaseIsReady(dba);

                dt.Columns.Add(dba.ID + "_split", typeof(bool));
                dt.Columns.Add(dba.ID + "_period", typeof(int));

                var dbName = dba.DisplayName;
                // Sorting by a database's display name is remapped to its hidden period column, so
                // rows sort by default period ID.
                if (request.SortColumn == dba.DisplayName) {
                    request.SortColumn = dba.ID + "_period";
                }

                // A display name shared with any other database gets " ( id)" appended. DataTable
                // column names must be unique, and adding a duplicate name would throw. For
                // example, two databases named "Sales" with IDs 7 and 9 become "Sales ( 7)" and
                // "Sales ( 9)".
                var alt = false;
                foreach (var db in this.master.Databases.Where(d => d.ID != dba.ID)) {
                    if (dbName == db.DisplayName) {
                        alt = true;
                    }
                }

                if (alt) {
                    // Databases that are not ready carry the Unavailable label in the header. For
                    // duplicated names the header is also wrapped in an error div.
                    if (!isReady) {
                        dt.Columns.Add(
                            "<div class='error'>" + dbName + " ( " + dba.ID + ") (" + LanguageResources.Language.Unavailable + ")</div>",
                            typeof(string));
                    }
                    else {
                        dt.Columns.Add(dbName + " ( " + dba.ID + ")", typeof(string));
                    }
                }
                else {
                    if (!isReady) {
                        dt.Columns.Add(dbName + " (" + LanguageResources.Language.Unavailable + ")", typeof(string));
                    }
                    else {
                        dt.Columns.Add(dbName, typeof(string));
                    }
                }
            }

            // Only users from EditableUsersForUser are listed. The "dorlavex" user (compared
            // trimmed and case-insensitively) is hidden unless the signed-in identity is
            // "dorlavex" itself.
            foreach (var user in this.master.EditableUsersForUser()) {
                if (
                    User.Identity.Name.ToLower() != "dorlavex"
                    && user.Username.ToLower().Trim() == "dorlavex"
                ) {
                    continue;
                }

                // The access filters apply only with a databaseID. "access" keeps users with a
                // UserDatabases entry for it, "noAccess" keeps those without, and any other filter
                // value keeps everyone.
                if (databaseID != null) {
                    if (filter == "access") {
                        if (!user.UserDatabases.Any(d => d.DatabaseID == databaseID)) {
                            continue;
                        }
                    }

                    if (filter == "noAccess") {
                        if (user.UserDatabases.Any(d => d.DatabaseID == databaseID)) {
                            continue;
                        }
                    }
                }

                // Territory and group must match exactly, ignoring case. Once such a filter is
                // given, users with an empty territory or group are excluded.
                if (!string.IsNullOrEmpty(territory)) {
                    if (string.IsNullOrEmpty(user.Territory) || user.Territory.ToLower() != territory.ToLower()) {
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(group)) {
                    if (string.IsNullOrEmpty(user.GroupName) || user.GroupName.ToLower() != group.ToLower()) {
                        continue;
                    }
                }

                // The name filter is a case-insensitive substring test on Name, while the row
                // shows DisplayName.
                if (!string.IsNullOrEmpty(name)) {
                    if (!user.Name.ToLower().Contains(name.ToLower())) {
                        continue;
                    }
                }

                var dr = dt.NewRow();
                // The row key is the global user identifier string, which is why the ID column is
                // typed as string. It is reused in the link and in the data-user attributes.
                dr["ID"] = this.GlobalIdentifierLookup.ToGlobalId<Identity.UserId>(user.ID);
                dr["Name"] = HttpUtility.HtmlEncode(user.DisplayName);

                foreach (var dba in this.master.Databases) {
                    if (databaseID != null) {
                        if (databaseID != dba.ID) {
                            continue;
                        }
                    }

                    // Split is true when the user's entry has a non-empty Split. Period is
                    // DefaultPeriodID, or 0 when unset. Users without an entry get false and 0, so
                    // 0 stands both for no access and for access without a default period. Single
                    // expects exactly one entry per user and database.
                    if (dba.UserDatabases.Any(ud => ud.UserID == user.ID)) {
                        var ude = dba.UserDatabases.Single(ud => ud.UserID == user.ID);
                        dr[dba.ID + "_split"] = !string.IsNullOrEmpty(ude.Split);
                        dr[dba.ID + "_period"] = ude.DefaultPeriodID ?? 0;
                    }
                    else {
                        dr[dba.ID + "_split"] = false;
                        dr[dba.ID + "_period"] = 0;
                    }
                }

                dt.Rows.Add(dr);
            }

            if (string.IsNullOrEmpty(request.SortColumn))
                request.SortColumn = "Name";

            var table = new Extensions.Table(dt, false) { KeyField = "ID" };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) => {
                string url = Url.Action("Index", "User", new { id = (string)row["ID"] });

                return "<a href='" + url + "'>" + (string)row["Name"] + "</a>";
            };

            // Index of the first display column: ID(0), Name(1), split(2), period(3), display(4).
            // Each included database adds three columns, so with two databases the display columns
            // sit at 4 and 7.
            var columnIndex = 4;
            foreach (var dba in this.master.Databases) {
                if (databaseID != null) {
                    if (dba.ID != databaseID) {
                        continue;
                    }
                }

                var isReady = this.master.DatabaseIsReady(dba);

                table.Columns.Single(c => c.Name == dba.ID + "_split").IsVisible = false;
                table.Columns.Single(c => c.Name == dba.ID + "_period").IsVisible = false;

                // Since C# 5 each foreach iteration has its own dba variable, and isReady is
                // declared inside the loop. Each formatter therefore keeps its own database and
                // readiness rather than the last one processed.
                table.Columns[columnIndex].Formatter = (row, _name) => {
                    var periodSelectHtml = "";

                    // Only periods with no UserID are offered. The one whose ID equals the row's
                    // stored period is marked selected.
                    foreach (var p in dba.DefinedPeriods.Where(p => p.UserID == null)) {
                        if (p.ID == (int)row[dba.ID + "_period"]) {
                            periodSelectHtml += "<option value = " + p.ID + " selected='selected'>" + p.Name + "</option>";
                        }
                        else {
                            periodSelectHtml += "<option value = " + p.ID + ">" + p.Name + "</option>";
                        }
                    }

                    var periodSelect = "";
                    // Period 0 selects the empty option and adds the noAccess class, so rows
                    // without a default period show a blank select.
                    if ((int)row[dba.ID + "_period"] == 0) {
                        periodSelect += "<select class='form-control noAccess' data-period data-database='" +
                            dba.ID +
                            "' data-user='" +
                            row["ID"] +
                            "'>" +
                            "<option value = 0 selected='selected'></option>" +
                            periodSelectHtml +
                            "</select>";
                    }
                    else {
                        periodSelect += "<select class='form-control' data-period data-database='" +
                            dba.ID +
                            "' data-user='" +
                            row["ID"] +
                            "'>" +
                            "<option value = 0 ></option>" +
                            periodSelectHtml +
                            "</select>";
                    }

                    // When the database is not ready, " data-unavailable " is appended to the
                    // icon's class list in every variant below.
                    var anchorExtraCssClass = string.Empty;
                    if (!isReady)
                        anchorExtraCssClass = " data-unavailable ";

                    // Without a split the icon gets icolight, and also nolink when the period is
                    // 0. With a split, data-hassplit is true and the icon gets blue only when the
                    // database is ready.
                    if (!(bool)row[dba.ID + "_split"]) {
                        if ((int)row[dba.ID + "_period"] != 0) {
                            return string.Format(
                                "<div class='form-group col-lg-4 col-md-8'>" +
                                    "<i data-split data-database='" +
                                    dba.ID +
                                    "'  data-databasename='" +
                                    HttpUtility.HtmlEncode(dba.DisplayName.Trim()) +
                                    "' data-user='" +
                                    row["ID"] +
                                    "'  data-username='" +
                                    row["Name"] +
                                    "' data-hassplit='false' class='ico-lock icolight " + anchorExtraCssClass + "'></i>   " +
                                    periodSelect +
                                    "</div>");
                        }
                        else {
                            return string.Format(
                                "<div class='form-group col-lg-4 col-md-8'>" +
                                    "<i data-split data-database='" +
                                    dba.ID +
                                    "'  data-databasename='" +
                                    HttpUtility.HtmlEncode(dba.DisplayName.Trim()) +
                                    "' data-user='" +
                                    row["ID"] +
                                    "'  data-username='" +
                                    row["Name"] +
                                    "' data-hassplit='false' class='ico-lock icolight nolink " + anchorExtraCssClass + "'></i>   " +
                                    periodSelect +
                                    "</div>");
                        }
                    }
                    else {
                        if (!isReady) {
                            return string.Format(
                                "<div class='form-group col-lg-4 col-md-8'>" +
                                    "<i data-split data-database='" +
                                    dba.ID +
                                    "'  data-databasename='" +
                                    HttpUtility.HtmlEncode(dba.DisplayName.Trim()) +
                                    "' data-user='" +
                                    row["ID"] +
                                    "'  data-username='" +
                                    row["Name"] +
                                    "' data-hassplit='true' class='ico-lock " + anchorExtraCssClass + "'></i>   " +
                                    periodSelect +
                                    "</div>");
                        }
                        else {
                            return string.Format(
                                "<div class='form-group col-lg-4 col-md-8'>" +
                                    "<i data-split data-database='" +
                                    dba.ID +
                                    "'  data-databasename='" +
                                    HttpUtility.HtmlEncode(dba.DisplayName.Trim()) +
                                    "' data-user='" +
                                    row["ID"] +
                                    "'  data-username='" +
                                    row["Name"] +
                                    "' data-hassplit='true' class='ico-lock blue " + anchorExtraCssClass + "'></i>   " +
                                    periodSelect +
                                    "</div>");
                        }
                    }
                };

                columnIndex += 3;
            }

            // Only the Name title is translated. Database display columns keep the header text
            // built above.
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Language.Name;

            // Process runs with the remapped sort. The response then carries the sort column the
            // client sent, so the client sees its own choice echoed back.
            var responseTable = table.Process(dt, request);
            responseTable.SortColumn = sortColumn;
            // MaxJsonLength is raised to int.MaxValue because the grid can hold many users times
            // many database columns of HTML. That output can exceed the default serializer length
            // cap.
            return new JsonResult {
                Data = responseTable,
                MaxJsonLength = int.MaxValue,
                ContentType = "application/json",
            };
        }

        /// <summary>
        /// Renders the users dialogs partial. Its model bundles master, AppContext, the distinct
        /// groups, teams and territories, the user authoriser, and whether CRM and Rebates are
        /// enabled. Users captures the result into its KeyValues.
        /// </summary>
        public ActionResult UsersDialogs(IEnumerable<string> groups, IEnumerable<string> territories, IEnumerable<string> teams) {
            var viewModel = new UserDialogsPartialViewModel() {
                Master = this.master,
                AppContext = this.AppContext,
                DistinctGroups = groups,
                DistinctTeams = teams,
                DistinctTerritories = territories,
                UserAuthoriser = this.UsersAuthoriser,
                IsCRMEnabled = this.LicenceSettings.IsCRMEnabled,
                IsRebatesEnabled = this.LicenceSettings.IsRebatesEnabled,
                AuthorisationRequestor = this.AuthorisationRequestor
            };

            return this.PartialView("UsersDialogs", viewModel);
        }

        /// <summary>
        /// Renders the working days page with master as its model after checking the "WorkingDays"
        /// permission.
        /// </summary>
        public ActionResult WorkingDays() {
            this.Authorise("WorkingDays");
            return this.View(this.master);
        }

        /// <summary>
        /// The message's first ':'-separated part is a language resource key, and the remaining
        /// parts are format arguments. If "Key:3:10" resolves to "Between {0} and {1}", the result
        /// is "Between 3 and 10". An unknown key is used as the text itself. A message without ':'
        /// returns the resolved text unformatted, and arguments cannot themselves contain ':'.
        /// </summary>
        private static string CreateUserFriendlyValidationMessage(string message) {
            string[] parts = message.Split(':');
            string baseMessage = LanguageResources.Language.GetValueOrDefault(parts[0]) ?? parts[0];
            if (parts.Length <= 1) {
                return baseMessage;
            }

            return string.Format(baseMessage, parts.Skip(1).ToArray());
        }

        /// <summary>
        /// Null, empty or whitespace counts as acceptable; anything else must pass IsValidURL.
        /// </summary>
        private static bool IsEmptyOrValidURL(string url) =>
            string.IsNullOrWhiteSpace(url) || IsValidURL(url);

        /// <summary>
        /// Requires an absolute URI with an http or https scheme, so relative paths and other
        /// schemes such as ftp are rejected.
        /// </summary>
        private static bool IsValidURL(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) &&
            (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

        /// <summary>
        /// Validates licence fields only when at least one of the eight is non-blank. Otherwise it
        /// returns (true, null) and the licence settings are left to the general save. Errors are
        /// collected for every field and returned together rather than stopping at the first.
        /// </summary>
        private (bool Valid, JsonResult? Response) ValidateLicenceInputs(IDictionary<string, string> inputValues) {
            string licenceCount = inputValues.ValueOrDefault("LicenceCount");
            string licenceViewerCount = inputValues.ValueOrDefault("LicenceViewerCount");
            string licenceCRMCount = inputValues.ValueOrDefault("LicenceCRMCount");
            string licenceRebatesCount = inputValues.ValueOrDefault("LicenceRebatesCount");
            string licenceFinancialStatements = inputValues.ValueOrDefault("LicenceFinancialStatements");
            string licenceBudgetingAndForecasting = inputValues.ValueOrDefault("LicenceBudgetingAndForecasting");
            string licenceKey = inputValues.ValueOrDefault("LicenceKey");
            string licenceName = inputValues.ValueOrDefault("LicenceName");

            bool hasBeenUpdated =
                !string.IsNullOrWhiteSpace(licenceCount)
                || !string.IsNullOrWhiteSpace(licenceViewerCount)
                || !string.IsNullOrWhiteSpace(licenceCRMCount)
                || !string.IsNullOrWhiteSpace(licenceRebatesCount)
                || !string.IsNullOrWhiteSpace(licenceFinancialStatements)
                || !string.IsNullOrWhiteSpace(licenceBudgetingAndForecasting)
                || !string.IsNullOrWhiteSpace(licenceKey)
                || !string.IsNullOrWhiteSpace(licenceName);

            if (hasBeenUpdated) {
                var validationResult = new Dictionary<string, string>();
                // Parse failures are ignored, leaving 0 or false. Those defaults are what the
                // cloud comparison and the key check below receive.
                int.TryParse(licenceCount, out int license_Count);
                int.TryParse(licenceViewerCount, out int viewerLicenceCount);
                int.TryParse(licenceCRMCount, out int licence_CRM_Count);
                int.TryParse(licenceRebatesCount, out int licence_Rebates_Count);
                bool.TryParse(licenceFinancialStatements, out bool financialStatementsEnabled);
                bool.TryParse(licenceBudgetingAndForecasting, out bool budgetingAndForecastingEnabled);

                // When Cloudy.Is holds, the key, name and counts must equal the stored ones, or
                // the caller gets a not-authorised error. Null stored counts compare as 0, so a
                // blank viewer count against a null stored count passes. The two feature flags are
                // not compared.
                if (Cloudy.Is) {
                    if (
                            licenceKey != LicenceSettings.Licence_Key ||
                            licenceName != LicenceSettings.Licence_Name ||
                            license_Count != LicenceSettings.Licence_Count ||
                            viewerLicenceCount != LicenceSettings.Licence_Viewer_Count.GetValueOrDefault() ||
                            licence_CRM_Count != LicenceSettings.Licence_CRM_Count.GetValueOrDefault() ||
                            licence_Rebates_Count != LicenceSettings.Licence_Rebates_Count.GetValueOrDefault()) {
                        return (false, this.ExceptionResult(
                            new Exception(LanguageResources.Language.YouAreNotAuthorised)));
                    }
                }

                if (string.IsNullOrWhiteSpace(licenceName)) {
                    validationResult.Add("LicenceName", LanguageResources.Language.REQUIRED_IF_SETTING_LICENCE);
                }

                // Each validator returns null when the string is acceptable. Otherwise it returns
                // a "key:args" message that CreateUserFriendlyValidationMessage turns into text.
                string? licenceCountError = this.LicenceSettings.ValidateFullLicenceCountString(licenceCount);
                if (licenceCountError != null) {
                    validationResult.Add("LicenceCount", CreateUserFriendlyValidationMessage(licenceCountError));
                }

                string? licenceViewerCountError =
                    this.LicenceSettings.ValidateViewerLicenceCountString(licenceViewerCount);
                if (licenceViewerCountError != null) {
                    validationResult.Add("LicenceViewerCount", CreateUserFriendlyValidationMessage(licenceViewerCountError));
                }

                string? licenceCRMCountError = this.LicenceSettings.ValidateCRMLicenceCountString(licenceCRMCount);
                if (licenceCRMCountError != null) {
                    validationResult.Add("LicenceCRMCount", CreateUserFriendlyValidationMessage(licenceCRMCountError));
                }

                string? licenceRebatesCountError =
                    this.LicenceSettings.ValidateRebatesLicenceCountString(licenceRebatesCount);
                if (licenceRebatesCountError != null) {
                    validationResult.Add("LicenceRebatesCount", CreateUserFriendlyValidationMessage(licenceRebatesCountError));
                }

                // The key is checked against all the parsed values only when a key was supplied. A
                // blank key gets the same "required" message as a blank name.
                if (string.IsNullOrWhiteSpace(licenceKey)) {
                    validationResult.Add("LicenceKey", LanguageResources.Language.REQUIRED_IF_SETTING_LICENCE);
                }
                else if (
                    !this.LicenceHelper.IsLicenceKeyValid(
                        licenceKey,
                        licenceName,
                        license_Count,
                        viewerLicenceCount,
                        licence_CRM_Count,
                        licence_Rebates_Count,
                        financialStatementsEnabled,
                        budgetingAndForecastingEnabled)) {
                    validationResult.Add("LicenceKey", LanguageResources.Language.LicenceKeyIsInvalid);
                }

                if (validationResult.Any()) {
                    return (false, this.InvalidResult(validationResult));
                }
            }

            return (true, null);
        }

        /// <summary>
        /// Returns one audit entry's fields as JSON, GET allowed. Lacking
        /// "Administration_LogsAudit" throws NotAuthenticatedException. Single throws when no entry
        /// has the ID, and that exception is not caught here.
        /// </summary>
        public JsonResult AuditDetails(int id) {
            if (!this.AuthorisationRequestor.IsAuthorised("Administration_LogsAudit")) {
                throw new NotAuthenticatedException();
            }

            LogAudit audit = this.master.LogAudits.Single(e => e.ID == id);

            return this.Json(new { date = audit.Moment, administrator = audit.Administrator, username = audit.Username, type = audit.Type, action = audit.Action, database = audit.Database, field = audit.Field, from = audit.From, to = audit.To }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Renders the solutions view after the Solutions authorisation check on AppContext.Master.
        /// </summary>
        public ActionResult Solutions() {
            this.AppContext.Master.Solutions.Authorise();
            return this.View();
        }
    }
}
