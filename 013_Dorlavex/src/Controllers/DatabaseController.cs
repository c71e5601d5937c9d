/*
 * Two MVC controllers. The first serves JSON and partial views for one database that the current
 * user can reach: default periods, entity and property lookups, favourites, custom views and the
 * default query. The second formats dates and opens the designer for a database project. Most
 * actions in the first controller follow the same path. They load the database from the master
 * context, allow access if the database authorises the user or the user is an administrator, then
 * find the user's UserDatabase row. Where a default query is needed, they take database metadata
 * (by database name) and then user-database metadata from AppContext.Cache, and pass both to
 * GetDefaultQuery. Exceptions inside the try blocks are returned to the client through
 * ExceptionResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Newtonsoft.Json;
using Dorlavex.App.Settings;
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.QueryExecution.ListEntities;
using Dorlavex.QueryModels;
using Dorlavex.Security.Filters;
using Shared.Sql.Connection;
using Dorlavex.ViewModels;
using Shared.DateTimeProvider;
using Shared.Extensions;
using Favourite = Dorlavex.Models.Master.Favourite;

namespace Dorlavex.Controllers
{
    public class DatabaseController : Base2Controller
    {
        /// <summary>
        /// Stores the injected services. Calendar is read only by Html. MasterSqlConnectionCache is
        /// read only by UserDatabaseMetadata. GlobalIdentifierLookup is read by Html and
        /// UserDatabaseMetadata.
        /// </summary>
        public DatabaseController(ICalendarContext calendarContext,
            IMasterSqlConnectionCache masterSqlConnectionCache,
            IDatabaseAuthoriser databaseAuthoriser,
            IGlobalIdentifierLookup globalIdentifierLookup)
        {
            Calendar = calendarContext;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            DatabaseAuthoriser = databaseAuthoriser;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private ICalendarContext Calendar { get; }
        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// Returns the user's current default period together with every shared period name
        /// (periods with no UserID), sorted alphabetically, so the client can offer the choices
        /// that the POST overload accepts.
        /// </summary>
        [HttpGet]
        public JsonResult DefaultPeriod(int id)
        {
            try
            {
                var database = master.Databases.Find(id);

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);

                // Single throws if the user has no UserDatabase row for this database. An
                // administrator who passed the check above still fails here without one.
                var userDatabase = master.User.UserDatabases.Single(ud => ud.DatabaseID == id);

                return Json(new
                {
                    id = database.ID,
                    name = database.DisplayName,
                    period = userDatabase.DefaultPeriod.Name,
                    periods = database.DefinedPeriods
                        .Where(p => !p.UserID.HasValue)
                        .OrderBy(p => p.Name)
                        .Select(p => p.Name)
                        .ToList()
                }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        /// <summary>
        /// Sets the user's default period by name. Only a shared period (UserID null) whose name
        /// matches exactly can be chosen; no match or several matches make Single throw, and the
        /// error comes back through ExceptionResult.
        /// </summary>
        [HttpPost]
        public JsonResult DefaultPeriod(int databaseID, string period)
        {
            try
            {
                var userDatabase = master.User.UserDatabases.Single(ud => ud.DatabaseID == databaseID);
                var periodID = master.DefinedPeriods.Single(dp => dp.DatabaseID == databaseID && dp.Name == period && dp.UserID == null).ID;

                userDatabase.DefaultPeriodID = periodID;
                master.SaveChanges();

                // An empty JSON object is the success response.
                return Json(new { });
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        [HttpGet]
        public JsonResult Entity(int id, string dimension, string filter, bool noLimit)
        {
            try
            {
                var database = master.Databases.Find(id);

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);

                var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == id);

                // Lookup is delegated to the legacy list query; noLimit becomes ReturnAllResults,
                // so the query decides how many entities come back.
                var lookup = new LegacyListEntitiesForDatabaseAndDimension(AppContext).Handle(
                    new LegacyListEntitiesForDatabaseAndDimensionQuery
                    {
                        DatabaseID = id,
                        Dimension = dimension,
                        Filter = filter,
                        ReturnAllResults = noLimit,
                        UserDatabase = userDatabase
                    }
                );

                return Json(lookup, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        [HttpGet]
        public JsonResult Favourites(int id)
        {
            try
            {
                // Only the current user's favourites for this database are listed, ordered by
                // name. ToList<object> holds the anonymous id/name pairs for serialisation.
                var favourites = master.User.Favourites
                    .Where(f => f.DatabaseID == id)
                    .OrderBy(f => f.Name)
                    .Select(f => new { id = f.ID, name = f.Name })
                    .ToList<object>();

                return Json(favourites, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        /// <summary>
        /// Returns the database's custom view names grouped by dimension, rather than property
        /// values.
        /// </summary>
        [HttpGet]
        public JsonResult FetchProperties(int id)
        {
            try
            {
                var user = master.User;
                var database = master.Databases.Find(id);

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);

                var customViews = new Dictionary<string, List<string>>();

                foreach (var customView in database.CustomViews.OrderBy(v => v.Name))
                {
                    // A view with an owner is shown only to that owner; a view without an owner is
                    // shown to everyone.
                    if (customView.OwnerID.HasValue)
                    {
                        if (customView.OwnerID.Value != user.ID)
                            continue;
                    }

                    // Views are visited in name order, so each dimension's list ends up sorted.
                    // For example, views B (dimension X), A (Y) and C (X) give {X: [B, C], Y:
                    // [A]}.
                    if (!customViews.ContainsKey(customView.Dimension))
                        customViews[customView.Dimension] = new List<string>();

                    customViews[customView.Dimension].Add(customView.Name);
                }

                return Json(customViews, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        /// <summary>
        /// Has no try/catch, so failures propagate instead of becoming a JSON error. Builds the
        /// query view model for the default query in Dashboard mode.
        /// </summary>
        [HttpGet]
        public ActionResult Html(int id)
        {
            var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == id);
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
            var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
            var query = userDatabase.GetDefaultQuery(databaseMetadata, userDatabaseMetadata);
            var viewModel = new QueryViewModel(master, AppContext.Cache, userDatabase, query, "Dashboard", Calendar, DatabaseAuthoriser, new NextGenModesSetting(AppContext), GlobalIdentifierLookup);
            return PartialView(viewModel);
        }

        [HttpGet]
        public JsonResult Property(int id, string dimension, string property, string filter, bool noLimit)
        {
            try
            {
                var limited = false;
                // Default number of values returned when noLimit is false.
                var limit = 100;

                var database = master.Databases.Find(id);

                if (!database.IsAuthorised(master.User) && !master.User.IsAdministrator)
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToViewThisDatabase);

                // The cache is keyed by database, dimension and property; null means nothing is
                // stored yet and the values are built from a query.
                var values = AppContext.Cache.DatabasePropertiesCache.RetrieveValues(id, dimension, property);

                if (values == null)
                {
                    var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == id);
                    var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
                    var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
                    var query = userDatabase.GetDefaultQuery(databaseMetadata, userDatabaseMetadata);
                    // Turns the default query into a Search on the requested dimension that asks
                    // only for this property, so column 0 of the main result holds the values.
                    query.View.Mode = "Search";
                    query.View.Dimension = dimension;
                    query.Properties(dimension, new List<string> { property });

                    var sqlQuery = new Dorlavex.Query.ExecutionHelper.DatabaseQuery(AppContext.Master.Query.QueryService, query, database.ID, databaseMetadata, null);
                    sqlQuery.Process(master.Timeout);
                    var table = sqlQuery.Result.Main;

                    values = new List<string>();

                    // Dates are written as yyyy-MM-dd with the invariant culture, which drops the
                    // time part; all other values use ToString.
                    foreach (DataRow row in table.Sorted(0, false))
                    {
                        if (row[0] is DateTime)
                            values.Add(((DateTime)row[0]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                        else
                            values.Add(row[0].ToString());
                    }

                    // The full unfiltered list is cached, so later calls with any filter reuse it
                    // without querying again.
                    AppContext.Cache.DatabasePropertiesCache.StoreValues(values, id, dimension, property);
                }

                // With noLimit, the limit equals the full count, so limited can never become true.
                limit = noLimit ? values.Count : limit;

                if (!string.IsNullOrWhiteSpace(filter))
                    values = values.Where(s => s.ToLower().Contains(filter.ToLower())).Take(limit + 1).ToList();

                // Also applies without a filter. A cached list of 250 values is cut to 100 and
                // flagged as limited.
                if (values.Count > limit)
                {
                    limited = true;
                    values = values.Take(limit).ToList();
                }

                return Json(new
                {
                    values = values,
                    limited = limited,
                    limit = limit
                }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        /// <summary>
        /// Returns the user's default query for this database, serialised as JSON.
        /// </summary>
        [HttpGet]
        public JsonResult Query(int id)
        {
            try
            {
                var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == id);
                var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
                var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
                var query = userDatabase.GetDefaultQuery(databaseMetadata, userDatabaseMetadata);
                return Json(query, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        /// <summary>
        /// Reachable without sign-in and cached on the client for int.MaxValue seconds, varied by
        /// every parameter. lastModified is not read in the body; it only takes part in that cache
        /// key.
        /// </summary>
        [DorlavexAuthoriseAnonymous]
        [HttpGet]
        [OutputCache(Duration = int.MaxValue, Location = OutputCacheLocation.Client, VaryByParam = "*" )]
        public ActionResult UserDatabaseMetadata(int databaseID, string username, DateTime? lastModified)
        {
            try
            {
                // The username is matched after trimming and lowercasing both sides. Database and
                // User are included because both are read below.
                var userDataBase = master.UserDatabases
                    .Include(ud => ud.Database)
                    .Include(ud => ud.User)
                    .SingleOrDefault(ud => ud.DatabaseID == databaseID && ud.User.Username.Trim().ToLower() == username.Trim().ToLower());

                if (userDataBase == null)
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.UserOrDatabaseDoesNotExistOrUserDoesNotHaveAccessToDatabase);

                // The wrapped connection is disposed at the end of the block and is only used for
                // the readiness check.
                using (var connection = MasterSqlConnectionCache.WrappedSqlConnection)
                {
                    if (userDataBase.Database.IsReady(connection))
                    {
                        var userDatabaseMetadata = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDataBase);
                        // Content returns the metadata's own JSON text, produced with the lookup's
                        // serializer settings rather than through Json().
                        return Content(userDatabaseMetadata.ToJson(GlobalIdentifierLookup.AsSerializerSettings()), "application/json");
                    }
                    
                    // A database that is not ready produces an error naming it, returned through
                    // ExceptionResult.
                    throw new Exception(string.Format(Dorlavex.MultiLingual.LanguageResources.Language.TheDatabase_IsCurrentlyUnavailable, userDataBase.Database.DisplayName));            
                }
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }
    }

    public class DesignerController : Base2Controller
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private Dorlavex.Master.Helpers.DatabaseBuild.IProjectValidator ProjectValidator { get; }

        public DesignerController(IDatabaseAuthoriser databaseAuthoriser,
            Dorlavex.Master.Helpers.DatabaseBuild.IProjectValidator projectValidator
            )
        {
            DatabaseAuthoriser = databaseAuthoriser;
            ProjectValidator = projectValidator;
        }

        /// <summary>
        /// Converts a date format written in another notation into .NET format. "mm" must become
        /// "MM" before "mi" becomes "mm", or minutes would turn into months. For example,
        /// "dd/mm/yyyy hh:mi AM" becomes "dd/MM/yyyy hh:mm tt", and "dd-mon-yyyy" becomes
        /// "dd-MMM-yyyy".
        /// </summary>
        [HttpPost]
        public JsonResult FormatDate(string date, string dateFormat)
        {
            // A missing date defaults to the user's current local time, written and then parsed
            // back with the current culture.
            if (date == null)
                date = Shared.Utilities.DateTimeNowWithTimezone(master.User.TimeZoneInfo).ToString();

            var formattedDate = "";
            dateFormat = dateFormat
                .Replace("mm", "MM")
                .Replace("mi", "mm")
                .Replace("AM", "tt")
                .Replace("PM", "tt")
                .Replace("mon", "MMM");

            // A date that cannot be parsed yields an empty Value instead of an error.
            if (DateTime.TryParse(date, out var datetime))
            {
                formattedDate = datetime.ToString(dateFormat);
            }

            return Json(new
            {
                Value = formattedDate
            });
        }

        [HttpGet]
        public ActionResult Index(int id)
        {
            // Design authorisation runs before any database or project data is read.
            DatabaseAuthoriser.AuthoriseDesignByID(id);

            var database = master.Databases.Include("DatabaseHistories").First(x => x.ID == id);
            // The project comes from the highest-numbered version of this database. First throws
            // if the database has no versions.
            var project = JsonConvert.DeserializeObject<Dorlavex.Master.Models.Project.Project>(master.Versions
                .Where(v => v.DatabaseID == database.ID)
                .OrderByDescending(v => v.Number)
                .Select(v => v.Project)
                .First());

            // Repair may change the project and reports whether it did; Validate then checks the
            // repaired project.
            var projectChanged = ProjectValidator.Repair(project, database.IsFinance);
            var projectError = ProjectValidator.Validate(project);

            if (projectChanged)
            {
                // Only a repaired project is saved, as a system version labelled
                // CL_AutomaticRepair and attributed to the current user.
                AppContext.Master.Databases.DatabaseProjectService.SaveSystemVersion(database.ID, project, "CL_AutomaticRepair", null, master.User.ID, master.User.Name);
            }

            AppContext.Master.Databases.PopulateHistory(database.ID, project, true);

            // The view model carries the validation result: validity, missing data items, missing
            // mappings and unmapped dimensions.
            var viewmodel = new DesignerViewModel
            {
                Database = new DatabaseViewModel(database),
                IsValidDesign = projectError.IsValidDesign,
                MissingDataItems = projectError.MissingDataItems.Select(di => new MissingDataItemViewModel(di)),
                MissingMappings = projectError.MissingMappings,
                UnmappedDimensions = projectError.UnmappedDimensions
            };
            return View(viewmodel);
        }
    }
}
