/*
 * Serves dashboard pages and the JSON endpoints that edit them. Index and Embed share
 * GetInternalViewResult. External finds a dashboard by its external ID and impersonates its owner,
 * then builds the same models. All three pages check access and build a DashboardViewModel. They
 * wrap it in a StandardViewModel carrying script and style bundles and key values, attach
 * front-end assets, log activity and render. Save creates or updates a dashboard and its sharing,
 * and the Update actions rewrite line and widget layout. Every JSON action stages edits on master,
 * commits with SaveChanges and turns any exception into ExceptionResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Shared.Exceptions;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.Filters;
using Dorlavex.ViewModels;
using Shared;
using Dashboard = Dorlavex.Models.Master.Dashboard;
using Line = Dorlavex.Models.Master.Line;
using UserDashboard = Dorlavex.Models.Master.UserDashboard;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers
{
    public class DashboardController : Base2Controller
    {
        /// <summary>
        /// Services are stored as given in read-only properties without null checks, so a null
        /// argument only surfaces when an action that uses it runs.
        /// </summary>
        public DashboardController( ILogRecentContext logRecentContext, ILicenceSettingContext licenceSettingContext,
            ISystemSettingRepository systemSettingsRepository, IBookmarkContext bookmarkContext, IGlobalIdentifierLookup globalIdentifierLookup )
        {
            LogRecentContext = logRecentContext;
            LicenceSettingContext = licenceSettingContext;
            SystemSettingsRepository = systemSettingsRepository;
            BookmarkContext = bookmarkContext;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        /// <summary>
        /// Used only by GetInternalViewResult, to record the opened dashboard in the current user's
        /// recent list.
        /// </summary>
        private ILogRecentContext LogRecentContext { get; }

        /// <summary>
        /// Used only by CreateDashboardViewModel, to supply licence flags when picking a signed-in
        /// user's profile.
        /// </summary>
        private ILicenceSettingContext LicenceSettingContext { get; }

        /// <summary>
        /// Supplies the external-links switch, the front-end asset branch identifier and the
        /// external call-to-action URL.
        /// </summary>
        private ISystemSettingRepository SystemSettingsRepository { get; }

        /// <summary>
        /// Passed through to DeleteDashboardForUser by Delete.
        /// </summary>
        private IBookmarkContext BookmarkContext { get; }

        /// <summary>
        /// Turns client-side global identifiers into local user IDs in Save, and is handed to
        /// DashboardJson when the page key values are built.
        /// </summary>
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// One entry per line in UpdateLineAndWidgetOrder; each widget's new Position is its index
        /// in WidgetIDs.
        /// </summary>
        public class LineWithWidgetsOrder
        {
            public int ID { get; set; }

            public List<int> WidgetIDs { get; set; }
        }

        /// <summary>
        /// Payload bound by Save: Groups holds folder IDs, while Users and OwnerID hold global
        /// identifier strings, and a blank OwnerID means the dashboard has no personal owner.
        /// </summary>
        public class Model
        {
            /// <summary>
            /// Starting these lists empty lets Save count and loop over Groups and Users without
            /// null checks when the request leaves them unset.
            /// </summary>
            public Model()
            {
                Groups = new List<int>();
                Users = new List<string>();
                Lines = new List<object>();
            }

            public List<int> Databases { get; set; }

            public string Description { get; set; }

            public List<int> Groups { get; set; }

            public int ID { get; set; }

            public List<object> Lines { get; set; }

            public string Name { get; set; }

            public string OwnerID { get; set; }

            public List<string> Users { get; set; }
        }

        /// <summary>
        /// Extends Size so one entry carries both the pixel size and the grid placement applied by
        /// UpdateGridWidgetsAttributes.
        /// </summary>
        public class GridWidgetAttributes : Size
        {
            public int GridHeight { get; set; }
            public int GridWidth { get; set; }
            public int GridXPosition { get; set; }
            public int GridYPosition { get; set; }
            public int LineID { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// A widget ID with the height and width that UpdateWidgetSizes copies onto that widget.
        /// </summary>
        public class Size
        {
            public int Height { get; set; }
            public int WidgetID { get; set; }
            public int Width { get; set; }
        }

        [HttpPost]
        public JsonResult Delete( int id )
        {
            // Deletion goes through DeleteDashboardForUser with the current user, then one
            // SaveChanges; any exception becomes ExceptionResult instead of the empty JSON object.
            try
            {
                var dashboard = master.Dashboards.Find(id);
                master.DeleteDashboardForUser(dashboard, master.User, BookmarkContext);
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        [AllowIFrame]
        public async Task<ActionResult> Embed( string id )
        {
            // Same path as Index with isEmbedded true, which picks the embedded view and bundles
            // and leaves the edit and share flags off.
            return await GetInternalViewResult(id, true);
        }

        [HttpGet]
        [AllowAnonymous]
        [ExternalViewErrorHandler(ErrorMessageResourceName = "ThereIsAnErrorWithTheDashboard")]
        [AllowIFrame]
        public async Task<ActionResult> External( string id )
        {
            // A disabled external-links setting, a blank ID, an unknown ID and a missing owner all
            // return the same "no longer available" view, so the caller cannot tell the cases
            // apart.
            if(!SystemSettingsRepository.External_Links || string.IsNullOrWhiteSpace(id))
            {
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(LanguageResources.Language.ThisDashboardIsNoLongerAvailable));
            }

            // Both sides are lower-cased, so "AbC" matches a stored "abc"; SingleOrDefault throws
            // if more than one dashboard matches that way.
            var dashboard =
                master.Dashboards.Include("Lines.Widgets")
                    .SingleOrDefault(d => d.ExternalID != null && d.ExternalID.ToLower() == id.ToLower());

            if(dashboard == null)
            {
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(LanguageResources.Language.ThisDashboardIsNoLongerAvailable));
            }

            // A signed-in visitor is sent to Index by numeric ID, so their own permission checks
            // apply instead of the owner's impersonation below.
            if(IsUserSignedIn)
            {
                return RedirectToAction("Index", new { id = dashboard.ID });
            }

            // Needed before CreateDashboardViewModel, which reads dashboard.Owner.TimeZoneInfo for
            // anonymous viewers.
            if(dashboard.Owner == null)
            {
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(LanguageResources.Language.ThisDashboardIsNoLongerAvailable));
            }

            // The owner is set as the identity for queries and for localization before the culture
            // is set and before the view models are built.
            var user = AppContext.Master.DashboardRepository.GetOwner(dashboard.ID);
            AppContext.Master.ImpersonateForQuery(user);
            AppContext.Master.ImpersonateForLocalization(user);
            SetLanguageCookieAndThreadCulture();

            var viewModel = CreateDashboardViewModel(dashboard);
            var standardViewModel = CreateStandardViewModelForDashboard(viewModel);

            // This asset lookup, with the configured branch identifier, is repeated in Print and
            // GetInternalViewResult.
            var assetLoader = new GetFsAppAssets();
            var fsAppAssets = await assetLoader.Handle(
                new GetFsAssetsQuery
                {
                    AppContext = AppContext,
                    FSAppBranchIdentifier = SystemSettingsRepository.FSAppBranchIdentifier
                });

            viewModel.FsAppAssets = fsAppAssets;

            // Logged only after everything above has succeeded, so a failed load records no
            // activity.
            AppContext.Master.LogActivity.LogDashboardActivity(dashboard.ID);

            return View(STANDARD_VIEW_NAME, standardViewModel);
        }

        [HttpGet]
        [AllowIFrame]
        public async Task<ActionResult> Index( string id )
        {
            return await GetInternalViewResult(id, false);
        }

        /// <summary>
        /// ValidateInput(false) switches off ASP.NET request validation for this action, so the
        /// posted dashboard JSON may contain markup characters. PrintDashboardViewModel parses it,
        /// and only the asset body is added here.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public async Task<ActionResult> Print( string dashboardJSON )
        {
            var viewModel = new PrintDashboardViewModel(dashboardJSON);

            var assetLoader = new GetFsAppAssets();
            var fsAppAssets = await assetLoader.Handle(
                new GetFsAssetsQuery
                {
                    AppContext = AppContext,
                    FSAppBranchIdentifier = SystemSettingsRepository.FSAppBranchIdentifier
                });

            viewModel.KeyValues["fsAppAssetsBody"] = fsAppAssets.Body;

            return View(viewModel);
        }

        [HttpPost]
        public JsonResult Save( Model model )
        {
            // Order of checks: resolve the owner, then load or create. Next come the personal-name
            // and group-name uniqueness checks, the permission check for non-personal dashboards
            // and the sharing-target check. Only then are the editable fields and the sharing
            // applied, followed by one save.
            try
            {
                var user = master.User;
                var ownerUserID = string.IsNullOrWhiteSpace(model.OwnerID)
                    ? (int?)null
                    : LookupUserId(GlobalIdentifier.From(model.OwnerID), GlobalIdentifierLookup).Value;

                Dashboard dashboard;
                // An existing dashboard may be saved by a user who can edit it, can manage it or
                // is an administrator; anyone else gets an exception returned through
                // ExceptionResult.
                if(model.ID > 0)
                {
                    dashboard = master.Dashboards.Find(model.ID);
                    if(!dashboard.IsEditable(user) && !dashboard.CanBeManagedBy(user) && !user.IsAdministrator)
                    {
                        throw new Exception(LanguageResources.Language.YouAreNotAuthorised);
                    }
                }
                else
                {
                    dashboard = new Dashboard();
                    master.Dashboards.Add(dashboard);
                    // A new dashboard starts with one EqualWidth line at position 0, giving
                    // widgets a line to be placed on.
                    dashboard.Lines.Add(new Line { Position = 0, Display = "EqualWidth" });
                }

                // Name uniqueness among personal dashboards applies only when the owner is the
                // current user. Example: if the user owns "Sales" with ID 7, saving ID 0 as
                // "Sales" is rejected, while saving ID 7 as "Sales" passes because its own ID is
                // excluded.
                if(ownerUserID == user.ID && user.Dashboards.Any(d => d.ID != model.ID && d.Name == model.Name))
                {
                    return InvalidResult("Name", LanguageResources.Language.NameMustBeUniqueInPersonalDashboards);
                }

                // Each chosen folder must not already hold a different dashboard with the same
                // name; the dashboard being saved is excluded by ID.
                foreach(var folderID in model.Groups)
                {
                    if(
                        master.Folders.Find(folderID)
                            .Dashboards.Any(d => d.ID != model.ID && d.Name == model.Name))
                    {
                        return InvalidResult("Name", LanguageResources.Language.NameMustBeUniqueInEachGroup);
                    }
                }

                var profile = user.GetProfileOrDefault(false, false);
                // A null owner also counts as differing from user.ID, so making a dashboard
                // shared, or giving it to someone else, needs ManageDashboards or administrator
                // rights.
                if(ownerUserID != user.ID && !profile.ManageDashboards && !user.IsAdministrator)
                {
                    throw new Exception(LanguageResources.Language.YouAreNotAuthorised);
                }

                // Without a personal owner, the dashboard must reach someone through at least one
                // group or one shared user.
                if(!ownerUserID.HasValue && model.Groups.Count == 0 && model.Users.Count == 0)
                {
                    return InvalidResult("Name", LanguageResources.Language.MustBePersonalInAGroupOrSharedWithOneUser);
                }

                var unsaved = false;

                // Name, description and owner change only for new or editable dashboards; a user
                // who can manage but not edit changes only the sharing below.
                if((model.ID > 0 && dashboard.IsEditable(user)) || model.ID == 0)
                {
                    dashboard.Name = model.Name;
                    dashboard.Description = model.Description;
                    dashboard.OwnerID = ownerUserID;
                    dashboard.ModifiedByID = user.ID;
                    dashboard.ModifiedOn = DateTime.UtcNow;
                    unsaved = true;
                }

                if(dashboard.CanBeManagedBy(user) || user.IsAdministrator)
                {
                    // User links are reconciled with the requested set. Example: existing {3,5}
                    // and requested {5,8} removes 3, leaves 5's link and its IsNew flag untouched,
                    // and adds 8 with IsNew true. GetInternalViewResult clears that flag on first
                    // view.
                    var newUserIdSet =
                        model.Users.Select(GlobalIdentifier.From)
                            .Select(gid => LookupUserId(gid, GlobalIdentifierLookup).Value)
                            .ToList();
                    // ToList takes a snapshot so links can be removed from the collection while
                    // looping.
                    foreach (var ud in dashboard.UserDashboards.ToList())
                    {
                        if (!newUserIdSet.Contains(ud.UserID))
                        {
                            dashboard.UserDashboards.Remove(ud);
                        }
                    }
                    foreach (var userID in newUserIdSet)
                    {
                        if(!dashboard.UserDashboards.Any(ud => ud.UserID == userID))
                        {
                            dashboard.UserDashboards.Add(new UserDashboard { UserID = userID, IsNew = true });
                        }
                    }

                    // Folder membership is replaced wholesale from Groups rather than diffed.
                    dashboard.Folders.Clear();
                    foreach (var folderID in model.Groups)
                    {
                        dashboard.Folders.Add(master.Folders.Find(folderID));
                    }

                    unsaved = true;
                }

                if(unsaved)
                {
                    // SaveChanges runs only when one of the branches above staged changes.
                    master.SaveChanges();
                }

                // The dashboard ID is returned so the client can address a newly created
                // dashboard.
                return Json(new { success = true, id = dashboard.ID });
            }
            catch(Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [DorlavexAuthoriseAnonymous]
        [HttpGet]
        public ActionResult TextWidget( int id, bool forPrint = false )
        {
            // The owning dashboard is fetched by widget ID before the null check, because the
            // anonymous branch below needs it for IsExternalAccessAllowed.
            var widget = master.Widgets.Find(id);
            var dashboard = AppContext.Master.DashboardRepository.GetByWidgetId(id);
            if (widget == null)
            {
                throw new NotFoundException(LanguageResources.Language.WidgetDoesNotExist);
            }
            // Anonymous viewers need external access on the owning dashboard, while signed-in
            // users need IsAuthorised on it; failing either throws.
            if ((!IsUserSignedIn && !IsExternalAccessAllowed(dashboard, "Dashboard")) ||
                (IsUserSignedIn && !widget.Line.Dashboard.IsAuthorised(master.User)))
            {
                throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorisedToViewThisDashboard);
            }

            var viewModel = new TextWidgetViewModel { Widget = widget, ForPrint = forPrint };
            return View(viewModel);
        }

        [HttpGet]
        public ActionResult TextWidgetContent( int id )
        {
            // Returns the widget's stored content unchanged, after the same not-found check and
            // the signed-in authorisation check used in TextWidget.
            var widget = master.Widgets.Find(id);
            if (widget == null)
            {
                throw new NotFoundException(LanguageResources.Language.WidgetDoesNotExist);
            }
            if (!widget.Line.Dashboard.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorisedToViewThisDashboard);
            }

            return Content(widget.Content);
        }

        [HttpPost]
        public JsonResult UpdateGridWidgetsAttributes( int id, int lineID, List<GridWidgetAttributes> widgets )
        {
            try
            {
                var dashboard = master.Dashboards.Find(id);
                if (dashboard == null)
                {
                    throw new NotFoundException(typeof(Dashboard), id.ToString());
                }
                if (!dashboard.IsEditable(master.User))
                {
                    throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorised);
                }

                // A line ID outside this dashboard is reported as an authorisation failure, not as
                // not-found.
                if (!dashboard.Lines.Any(l => l.ID == lineID))
                {
                    throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorised);
                }

                foreach (var w in widgets)
                {
                    var widget = master.Widgets.Find(w.WidgetID);
                    if (widget != null && dashboard.Lines.Any(l => l.ID == widget.LineID))
                    {
                        widget.LineID = lineID;
                        widget.Position = w.Position;
                        widget.GridHeight = w.GridHeight;
                        widget.GridWidth = w.GridWidth;
                        widget.GridXPosition = w.GridXPosition;
                        widget.GridYPosition = w.GridYPosition;
                        widget.Height = w.Height;
                        widget.Width = w.Width;
                    }
                }

                // One SaveChanges covers every widget, so an exception part-way through the loop
                // commits none of them.
                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public JsonResult UpdateLineAndWidgetOrder( int id, List<int> lineOrder, List<LineWithWidgetsOrder> widgetOrders )
        {
            try
            {
                var dashboard = master.Dashboards.Find(id);
                if (dashboard == null)
                {
                    throw new NotFoundException(typeof(Dashboard), id.ToString());
                }
                if (!dashboard.IsEditable(master.User))
                {
                    throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorised);
                }

                foreach (var lineID in lineOrder)
                {
                    if (!dashboard.Lines.Any(l => l.ID == lineID))
                    {
                        continue;
                    }

                    var line = master.Lines.Find(lineID);
                    if (line != null)
                    {
                        // IndexOf returns the first occurrence, so an ID listed twice keeps its
                        // first index.
                        line.Position = lineOrder.IndexOf(lineID);
                    }

                    var lineOrder1 = lineID;
                    // Single demands exactly one widgetOrders entry per kept line; a missing or
                    // repeated entry throws before SaveChanges, so nothing is committed and
                    // ExceptionResult is returned.
                    var lineWithWidgetsOrder = widgetOrders.Single(wo => wo.ID == lineOrder1);
                    if (lineWithWidgetsOrder.WidgetIDs != null)
                    {
                        foreach (var widgetID in lineWithWidgetsOrder.WidgetIDs)
                        {
                            var widget = master.Widgets.Find(widgetID);
                            if (widget != null && dashboard.Lines.Any(l => l.ID == widget.LineID))
                            {
                                // A widget already on any line of this dashboard can be moved to
                                // this line; its Position is its index in WidgetIDs.
                                widget.LineID = lineID;
                                widget.Position = lineWithWidgetsOrder.WidgetIDs.IndexOf(widgetID);
                            }
                        }
                    }
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public JsonResult UpdateWidgetSizes( int id, List<Size> sizes )
        {
            try
            {
                // Same not-found and editability checks as the other layout actions, but only
                // height and width change; widgets not on this dashboard are skipped.
                var dashboard = master.Dashboards.Find(id);
                if (dashboard == null)
                {
                    throw new NotFoundException(typeof(Dashboard), id.ToString());
                }
                if (!dashboard.IsEditable(master.User))
                {
                    throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorised);
                }

                foreach (var s in sizes)
                {
                    var widget = master.Widgets.Find(s.WidgetID);
                    if (widget != null && dashboard.Lines.Any(l => l.ID == widget.LineID))
                    {
                        widget.Height = s.Height;
                        widget.Width = s.Width;
                    }
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        private DashboardViewModel CreateDashboardViewModel( Dashboard dashboard, bool isEmbedded = false)
        {
            var isAnonymous = !IsUserSignedIn;
            var timeZone = isAnonymous ? dashboard.Owner.TimeZoneInfo : master.User.TimeZoneInfo;

            // ReadyDatabaseIDs is called before the loop, whose DatabaseIsReady check decides
            // which databases can contribute filters.
            master.ReadyDatabaseIDs();
            DashboardViewModel viewModel = new DashboardViewModel(AppContext, master, dashboard, isAnonymous, isEmbedded);
            // Filters come from request values named after dimensions of each distinct, named,
            // ready database. Example: Region=North|South becomes Filters["Region"] =
            // ["North","South"]. When two databases share a dimension name, the first one found
            // wins.
            var databases = dashboard.Widgets.Where(w => w.Database != null)
                .Select(w => w.Database)
                .Distinct().ToList();
            foreach (var db in databases)
            {
                if (db != null)
                {
                    if (!string.IsNullOrEmpty(db.Name) && master.DatabaseIsReady(db))
                    {
                        var dbMeta = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(db.Name);
                        foreach (Dimension d in dbMeta.Dimensions)
                        {
                            if (!string.IsNullOrEmpty(Request[d.Name]) && !viewModel.Filters.ContainsKey(d.Name))
                            {
                                viewModel.Filters.Add(d.Name, Request[d.Name].Split('|'));
                            }
                        }
                    }
                }
            }

            // Edit and share default to off and are set only for signed-in, non-embedded viewers;
            // editing also requires the user to have at least one UserDatabase.
            viewModel.IsEditable = false;
            viewModel.IsSharable = false;
            if(!isAnonymous && !isEmbedded)
            {
                viewModel.IsEditable = dashboard.IsEditable(master.User);
                viewModel.IsSharable = dashboard.CanBeManagedBy(master.User);
                viewModel.IsEditable &= master.User.UserDatabases.Any();
            }

            if(isAnonymous)
            {
                //DorlavexAuthoriseAnonymous grants them access, but they do not have a user with a profile.
                //we use Viewer profile to ensure all profiles are safe.
                viewModel.Profile = master.Profiles.SingleOrDefault(p => p.Name == "Viewer");
            }
            else
            {
                // The licence flags are passed here, whereas Save calls GetProfileOrDefault with
                // false for both.
                var lic_FinancialStatements = LicenceSettingContext.Licence_Financial_Statements;
                var lic_BudgetingForecasting = LicenceSettingContext.Licence_Budgeting_And_Forecasting;
                viewModel.Profile = master.User.GetProfileOrDefault(lic_FinancialStatements, lic_BudgetingForecasting);
            }
            return viewModel;
        }

        private StandardViewModel CreateStandardViewModelForDashboard(DashboardViewModel dashboardViewModel)
        {
            var viewModelFactory = CreateStandardViewModelFactory();
            // The embedded flag chooses which factory method wraps the dashboard model; both use
            // the _Index and _Dialogs partials.
            var viewModel = dashboardViewModel.IsEmbedded
                ? viewModelFactory.CreateEmbeddedViewModelForRazorView(dashboardViewModel, "_Index", "_Dialogs")
                : viewModelFactory.CreateStandardViewModelForRazorView(dashboardViewModel, "_Index", "_Dialogs");

            viewModel.PageTitle = dashboardViewModel.Name;
            viewModel.KeyValues.Add("DashboardJson", dashboardViewModel.DashboardJson(GlobalIdentifierLookup));
            viewModel.KeyValues.Add("ID", dashboardViewModel.ID);
            // The "o" format writes an ISO 8601 round-trip timestamp.
            viewModel.KeyValues.Add("LastOpened", dashboardViewModel.LastOpened.ToString("o"));
            viewModel.KeyValues.Add("IsExternalView", dashboardViewModel.IsExternalView);
            viewModel.KeyValues.Add("IsEmbedded", dashboardViewModel.IsEmbedded);
            // With no signed-in user, master.User?.HomeDashboardID is null and the comparison
            // yields false.
            viewModel.KeyValues.Add(
                "IsHome",
                dashboardViewModel.ID == master.User?.HomeDashboardID);
            // External views expose the call-to-action URL to the page and also use it as the logo
            // link.
            if(dashboardViewModel.IsExternalView)
            {
                var ctaUrl = SystemSettingsRepository.External_Dashboard_CTA_URL;
                viewModel.KeyValues.Add(
                    "CtaUrl", ctaUrl);

                viewModel.ExternalViewLogoUrlOverride = ctaUrl;
            }

            // The shared dashboard bundles are added first, and the page-specific bundle is
            // appended last by the branch below.
            viewModel.ScriptBundleNames.AddRange(new[]
                                                          {
                                                              "models-queryXml",
                                                              "chart-api",
                                                              "models-dataSources",
                                                              "models-collaboration",
                                                              "views-shared-query",
                                                              "models-dashboard",
                                                              "views-dashboard-shared"
                                                          });
            viewModel.ScriptBundleNames.Add("dorlavex-dashboards-js2");

            viewModel.StylesheetBundleNames.Add("dashboard");

            viewModel.BodyClasses.Add("dashboard-body");

            if(dashboardViewModel.IsEmbedded)
            {
                viewModel.ScriptBundleNames.Add("views-dashboard-embed-index");

                viewModel.StylesheetBundleNames.Add("embedded-dashboard");

                viewModel.LayoutClasses.Add("dashboard");
            }
            else
            {
                viewModel.ScriptBundleNames.Add("views-dashboard-index");
            }    
            
            return viewModel;
        }

        private async Task<ActionResult> GetInternalViewResult( string dashboardID, bool isEmbedded )
        {
            // The "Dashboards" authorisation and the cleared query result cache come first, before
            // the ID is parsed or any dashboard is loaded.
            AppContext.Master.Authorise("Dashboards");
            AppContext.Cache.QueryResultCache.Clear();

            // A non-integer ID is rejected as a bad request before any database lookup.
            if (!GetIdUtilities.CanParseIDAsInteger(dashboardID))
            {
                throw new BadRequestException(LanguageResources.Language.DashboardIDNotProvided);
            }

            int parsedDashboardId = GetIdUtilities.ParseIntegerFromString(dashboardID);

            // Lines and widgets are eager-loaded in the same query; then not-found and
            // not-authorised are distinguished by separate exceptions.
            var dashboard = master.Dashboards.Include("Lines.Widgets")
                .SingleOrDefault(d => d.ID == parsedDashboardId);
            if (dashboard == null)
            {
                throw new NotFoundException(LanguageResources.Language.DashboardDoesNotExist);
            }
            if (!dashboard.IsAuthorised(master.User))
            {
                throw new NotAuthorisedException(LanguageResources.Language.YouAreNotAuthorisedToViewThisDashboard);
            }

            // ReferenceEquals matches only when the link's User is the very object master.User
            // returns; SingleOrDefault throws if two links match.
            var dashboardUser = dashboard.UserDashboards.SingleOrDefault(ud => ReferenceEquals(ud.User, master.User));
            if (dashboardUser != null)
            {
                // IsNew is nullable: null or false is left alone, and only true is cleared and
                // saved at once, so a later rendering failure still marks the dashboard as seen.
                if (dashboardUser.IsNew != null)
                {
                    if (dashboardUser.IsNew.Value)
                    {
                        dashboardUser.IsNew = false;
                        master.SaveChanges();
                    }
                }
            }

            var viewModel = CreateDashboardViewModel(dashboard, isEmbedded);

            var standardViewModel = CreateStandardViewModelForDashboard(viewModel);

            var assetLoader = new GetFsAppAssets();
            var fsAppAssets = await assetLoader.Handle(
                new GetFsAssetsQuery
                {
                    AppContext = AppContext,
                    FSAppBranchIdentifier = SystemSettingsRepository.FSAppBranchIdentifier
                });
            viewModel.FsAppAssets = fsAppAssets;

            // Unlike External, a signed-in view is also added to the user's recent dashboards
            // under the dashboard's current name.
            AppContext.Master.LogActivity.LogDashboardActivity(parsedDashboardId);
            LogRecentContext.LogRecentDashboardForCurrentUser(parsedDashboardId, dashboard.Name);

            return View(isEmbedded ? EMBEDDED_VIEW_NAME : STANDARD_VIEW_NAME, standardViewModel);
        }
    }
}
