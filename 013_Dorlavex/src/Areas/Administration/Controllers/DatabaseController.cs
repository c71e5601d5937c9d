/*
 * Backs the administration area's database screens as an MVC controller. It creates, registers,
 * clones and converts databases held in the master store, edits their settings and default split,
 * and returns JSON for metadata, property values, usage charts and custom view grids. Most actions
 * first check access through Authorise or the injected database authoriser. They then read and
 * write entities through the shared master context and persist with SaveChanges; failures inside
 * the try blocks come back as JSON through ExceptionResult. Per-database metadata comes from a
 * cache keyed by the database name. The default split lives as a "DefaultSplit" setting that
 * SaveDatabase writes and that FetchDefaultSplit, Clone and SplitDelete read or remove.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Mvc;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.Extensions;
using Dorlavex.FS.StatementStructure.CloningStatements;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DefinedPeriod;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.Security.AntiForgery;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;
using Shared;
using Shared.CQS;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql;
using Shared.Sql.Connection;
using CustomView = Dorlavex.Models.Master.CustomView;
using Favourite = Dorlavex.Models.Master.Favourite;
using Folder = Dorlavex.Models.Master.Folder;
using Setting = Dorlavex.Models.Master.Setting;
using UserDatabase = Dorlavex.Models.Master.UserDatabase;


namespace Dorlavex.Areas.Administration.Controllers
{
    /// <summary>
    /// Every action works against the inherited master context and AppContext. The injected
    /// services cover authorisation, version storage, database creation and error logging.
    /// </summary>
    public class DatabaseController : BaseController
    {
        /// <summary>
        /// Creates designer databases for CreateDatabase and for Clone when the design is cloned.
        /// </summary>
        private readonly IDatabaseStore DatabaseStore;
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IVersionContext VersionContext { get; }
        private IVersionCreationContext VersionCreationContext { get; }
        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private Shared.DateTimeProvider.IDateTimeProvider DateTimeProvider { get; }
        /// <summary>
        /// Supplies the version-7 GUIDs used as GlobalID for databases created by AddDatabase and
        /// by the non-design clone path.
        /// </summary>
        public Shared.GuidProvider.IGuidProvider GuidProvider { get; }

        /// <summary>
        /// All dependencies arrive through constructor injection and are kept for the lifetime of
        /// the controller instance.
        /// </summary>
        public DatabaseController(IDatabaseAuthoriser databaseAuthoriser, IVersionContext versionContext, IVersionCreationContext versionCreationContext, IMasterSqlConnectionCache masterSqlConnectionCache, IDatabaseStore databaseStore, IDatabaseRepository databaseRepository, IApplicationErrorLogger applicationErrorLogger, IGlobalIdentifierLookup globalIdentifierLookup, IAuthorisationRequestor authorisationRequestor, Shared.DateTimeProvider.IDateTimeProvider dateTimeProvider, Shared.GuidProvider.IGuidProvider guidProvider)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            VersionContext = versionContext;
            VersionCreationContext = versionCreationContext;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            DatabaseStore = databaseStore;
            DatabaseRepository = databaseRepository;
            ApplicationErrorLogger = applicationErrorLogger;
            GlobalIdentifierLookup = globalIdentifierLookup;
            AuthorisationRequestor = authorisationRequestor;
            DateTimeProvider = dateTimeProvider;
            GuidProvider = guidProvider;
        }

        /// <summary>
        ///     Pass databaseName and OPTIONALLY buildLogs, set the value to true if you want to see the logs from the build
        ///     processes
        /// </summary>
        public static List<CubeLogLine> GetDatabaseLog(string databaseName, bool buildLogs = false)
        {
            // The connection targets the named database rather than the master store, so the Log
            // table read below is the one belonging to that database.
            using (var connection = DorlavexMaster.SqlConnection(databaseName))
            {
                var cubeLogs = new List<CubeLogLine>();
                // Each selected column is later cast directly. A DBNull in ID, Moment, Title, Type
                // or Detail would make the cast throw, so these columns must be non-null for every
                // row.
                var dataTable = connection.DataTable("select ID, Moment, Title, Type, Detail from Log order by ID asc");
                foreach (DataRow dataLine in dataTable.Rows)
                {
                    var momentValue = (DateTime)dataLine["Moment"];
                    cubeLogs.Add(new CubeLogLine
                    {
                        ID = (int)dataLine["ID"],
                        Moment = buildLogs ? momentValue.ToString("HH:mm:ss") : System.Convert.ToString(momentValue),
                        Title = (string)dataLine["Title"],
                        Detail = (string)dataLine["Detail"],
                        Type = (string)dataLine["Type"]
                    });
                }

                return cubeLogs.OrderBy(p => p.ID).ToList();
            }
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult AddDatabase(string databaseName, string databaseTitle)
        {
            try
            {
                // This runs inside the try, so a failed authorisation is returned as JSON through
                // ExceptionResult rather than thrown out of the action.
                Authorise("Databases");

                if (databaseName == null)
                {
                    // A null name is rejected, but an empty string passes this check and is stored
                    // as the database name.
                    return InvalidResult("Name", Language.NoDatabaseSelected);
                }

                var database = new Models.Master.Database
                {
                    Name = databaseName,
                    DisplayName = databaseTitle,
                    BuildViewsStrategy = GetBuildViewsStrategyName(),
                    GlobalID = GuidProvider.NewV7Guid()
                };
                master.Databases.Add(database);
                // The save has to come before CreateDefinedPeriods, because the defined periods
                // are keyed by database.ID, which the store assigns only on save.
                master.SaveChanges();

                CreateDefinedPeriods(database);

                return Json(new { id = database.ID });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        public JsonResult Available()
        {
            try
            {
                Authorise("Databases");
                // Returns the titles exposed by the master context; GET is explicitly allowed
                // because JsonResult refuses GET requests by default.
                return Json(master.AvailableDatabasesTitles, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult Clone(int id, string name, bool cloneGroupFavourites, bool clonePersonalFavourites, bool clonePeriods, bool cloneUser, bool cloneSplit, bool cloneDesign)
        {
            try
            {
                Authorise("Databases");

                // Only an empty name is caught here. The next check makes display names unique
                // across all databases, so a clone can never share its source's display name.
                if (name.Length == 0)
                {
                    return InvalidResult("Name", Language.PleaseEnterADisplayName);
                }

                if (master.Databases.Where(u => u.DisplayName == name).Count() != 0)
                {
                    return InvalidResult("Name", Language.ADatabaseWithThisDisplayNameAlreadyExists);
                }

                // Find returns null for an unknown id, and the code below dereferences
                // databaseToClone without a check, so the id must exist.
                var databaseToClone = master.Databases.Find(id);

                // Create database entry
                Models.Master.Database newDatabase;
                if (cloneDesign)
                {
                    // The design path creates a fresh designer database from the source's finance
                    // flag and its settings. Because those settings are passed in here, the
                    // separate split copy further down is skipped when cloneDesign is set.
                    var newMasterDatabase = DatabaseStore.CreateDesignerDatabaseWithGivenSettings(name, databaseToClone.IsFinance,
                        databaseToClone.Settings);

                    newDatabase = master.Databases.Find(newMasterDatabase.ID);

                    // Only the source version with the highest Number is cloned. A source with no
                    // versions produces a design database with no project.
                    var lastVersion = master.Versions.Where(v => v.DatabaseID == databaseToClone.ID).OrderByDescending(x => x.Number).FirstOrDefault();
                    Dorlavex.Master.Models.Project.Project newProject = null;
                    if (lastVersion != null)
                    {
                        // Clone returns the copied version together with its parsed project, and
                        // the project is needed below to find the new dimension GlobalIDs.
                        var (newVersion, clonedProject) = lastVersion.Clone(newDatabase.ID, databaseToClone.DisplayName, AuthorisationRequestor, DateTimeProvider);
                        newProject = clonedProject;
                        newDatabase.Versions.Add(newVersion);
                    }

                    if (databaseToClone.IsFinance)
                    {
                        // Finance statements are copied from the source id to the new database.
                        // They are re-pointed at the Category and Classification dimensions of the
                        // cloned project. First throws when either dimension is missing, and when
                        // no version was cloned the GlobalIDs fall back to Guid.Empty.
                        AppContext.StatementsService.CloneStatementsForDatabase.Handle(new CloneStatementsCommand
                        {
                            DatabaseIDToCloneStatementsFrom = id,
                            DatabaseIDToCloneStatementsTo = newDatabase.ID,
                            CategoryDimensionGlobalIdDatabaseTo = newProject?.Dimensions.First(d => d.Name == "Category").GlobalID ?? Guid.Empty,
                            ClassificationDimensionGlobalIdDatabaseTo = newProject?.Dimensions.First(d => d.Name == "Classification").GlobalID ?? Guid.Empty,
                        });

                        // Account mappings are copied after the statements, so that both refer to
                        // the same pair of source and target database ids.
                        new Dorlavex.Master.Contexts.FinancialStatements.CloneAccountMappings(AppContext.Master.Items, AppContext.StatementsService).Handle(new Dorlavex.Master.Contexts.FinancialStatements.CloneAccountMappingsCommand
                        {
                            DatabaseID = id,
                            ClonedDatabaseID = newDatabase.ID,
                        });
                    }

                    master.SaveChanges();
                }
                else
                {
                    // Without design cloning, the new entry reuses the source's physical database
                    // Name and differs only in display name, GlobalID and build-views strategy.
                    newDatabase = new Models.Master.Database()
                    {
                        Name = databaseToClone.Name,
                        DisplayName = name,
                        BuildViewsStrategy = GetBuildViewsStrategyName(),
                        GlobalID = GuidProvider.NewV7Guid()
                    };
                    master.Databases.Add(newDatabase);
                    // The save gives newDatabase an ID before the defined periods, settings and
                    // favourites below refer to it.
                    master.SaveChanges();
                }

                // Create defined periods
                if (clonePeriods)
                {
                    // The collection is materialised with ToList before the loop adds new
                    // DefinedPeriod rows and saves on each pass. Every field is copied except the
                    // database link, which points at the new database.
                    foreach (var p in databaseToClone.DefinedPeriods.ToList())
                    {
                        var definedPeriod = new Models.Master.DefinedPeriod()
                                            {
                                                Name = p.Name,
                                                IsReversed = p.IsReversed,
                                                TypeID = p.TypeID,
                                                User = p.User,
                                                Database = newDatabase,
                                                CurrentStartActual = p.CurrentStartActual,
                                                CurrentEndActual = p.CurrentEndActual,
                                                CurrentStartOffset = p.CurrentStartOffset,
                                                CurrentEndOffset = p.CurrentEndOffset,
                                                CurrentStartOffsetPeriodTypeID = p.CurrentStartOffsetPeriodTypeID,
                                                CurrentEndOffsetPeriodTypeID = p.CurrentEndOffsetPeriodTypeID,
                                                CurrentStartIsOffset = p.CurrentStartIsOffset,
                                                CurrentEndIsOffset = p.CurrentEndIsOffset,
                                                CurrentStartOffsetType = p.CurrentStartOffsetType,
                                                CurrentEndOffsetType = p.CurrentEndOffsetType,
                                                PreviousStartActual = p.PreviousStartActual,
                                                PreviousEndActual = p.PreviousEndActual,
                                                PreviousStartIsOffset = p.PreviousStartIsOffset,
                                                PreviousEndIsOffset = p.PreviousEndIsOffset,
                                                PreviousStartOffset = p.PreviousStartOffset,
                                                PreviousEndOffset = p.PreviousEndOffset,
                                                PreviousStartOffsetPeriodTypeID = p.PreviousStartOffsetPeriodTypeID,
                                                PreviousEndOffsetPeriodTypeID = p.PreviousEndOffsetPeriodTypeID,
                                                PreviousStartOffsetType = p.PreviousStartOffsetType,
                                                PreviousEndOffsetType = p.PreviousEndOffsetType
                                            };
                        master.DefinedPeriods.Add(definedPeriod);
                        // User assignments are cloned only together with periods. Each copied
                        // UserDatabase uses the new period as its default, so users keep the same
                        // default in the clone.
                        if (cloneUser)
                        {
                            foreach (var u in p.UserDatabases.ToList())
                            {
                                var userDatabase = new UserDatabase
                                                    {
                                                        Database = newDatabase,
                                                        User = u.User,
                                                        DefaultPeriod = definedPeriod,
                                                        Split = u.Split,
                                                        Sequence = u.Sequence
                                                    };
                                definedPeriod.UserDatabases.Add(userDatabase);
                            }
                        }

                        // Saving once per period keeps each period and its user rows in a single
                        // SaveChanges call.
                        master.SaveChanges();
                    }
                }

                if (cloneSplit && !cloneDesign)
                {
                    // SingleOrDefault throws if the source has more than one DefaultSplit setting.
                    // It yields null when there is none, and then nothing is copied.
                    var defaultSplit = databaseToClone.Settings
                        .SingleOrDefault(s => s.Name == "DefaultSplit");
                    if (defaultSplit != null)
                    {
                        var newSetting = new Setting
                        {
                            DatabaseID = newDatabase.ID,
                            Name = defaultSplit.Name,
                            Value = defaultSplit.Value
                        };
                        master.Settings.Add(newSetting);
                    }
                }

                if (clonePersonalFavourites)
                {
                    // Clone personal favourites
                    foreach (var f in databaseToClone.Favourites.Where(f => f.OwnerID != null))
                    {
                        var favourite = new Favourite
                                        {
                                            OwnerID = f.OwnerID,
                                            Name = f.Name,
                                            DatabaseID = newDatabase.ID,
                                            Xml = f.Xml,
                                            ReportProcedure = f.ReportProcedure,
                                            Sequence = f.Sequence,
                                            ModifiedOn = f.ModifiedOn
                                        };
                        master.Favourites.Add(favourite);

                        if (cloneGroupFavourites)
                        {
                            // Also clone folder structure
                            foreach (Folder folder in f.Folders)
                            {
                                favourite.Folders.Add(folder);
                            }
                        }
                    }
                }

                if (cloneGroupFavourites)
                {
                    // Clone group favourites
                    foreach (var f in databaseToClone.Favourites.Where(f => f.Folders.Any()))
                    {
                        // If we cloned personal favourites we want to skip any group favourite
                        // that was already cloned as a personal favourite
                        if (clonePersonalFavourites && f.OwnerID != null)
                        {
                            continue;
                        }

                        var favourite = new Favourite
                                        {
                                            OwnerID = f.OwnerID,
                                            Name = f.Name,
                                            DatabaseID = newDatabase.ID,
                                            Xml = f.Xml,
                                            ReportProcedure = f.ReportProcedure,
                                            Sequence = f.Sequence,
                                            ModifiedOn = f.ModifiedOn
                                        };
                        master.Favourites.Add(favourite);

                        // Also clone folder structure
                        foreach (Folder folder in f.Folders)
                        {
                            favourite.Folders.Add(folder);
                        }
                    }
                }

                // This final save persists the copied split setting and all favourites added
                // above.
                master.SaveChanges();

                return Json(new { id = newDatabase.ID });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Bound from the query string by SaveDatabase. OwnerIDs starts as an empty list, so an
        /// omitted owner list means no owners rather than null.
        /// </summary>
        public class DatabaseParameters
        {
            public bool DefaultMonthToDate { get; set; }
            public string DisplayName { get; set; }
            public bool HideTotal { get; set; }
            public int ID { get; set; }
            public string MDFPath { get; set; }
            public string LDFPath { get; set; }
            public int MaxDataSize { get; set; }
            public int MaxLogSize { get; set; }
            public bool ShowNetZero { get; set; }
            public string Split { get; set; }
            public bool UseABSwapMethod { get; set; }
            /// <summary>
            /// Global identifiers are translated into numeric user ids through LookupUserIds before
            /// authorisation and owner updates.
            /// </summary>
            public List<GlobalIdentifier> OwnerIDs { get; set; } = new List<GlobalIdentifier>();
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult Convert(int id)
        {
            // Unlike most actions, this authorisation check and the repository lookup run outside
            // the try, so their exceptions are not turned into a JSON error here.
            Authorise("Databases");

            var appContext = AppContext.GetOrCreateFromCurrentHttpContext();
            var database = DatabaseRepository.GetByID(id);
            DatabaseMetadata databaseMetadata = null;

            try
            {
                // A database that is ready has its metadata turned into a project. Otherwise a
                // blank design is built and stored as version 1 with no user stamp.
                if (DatabaseRepository.IsDatabaseReady(id))
                {
                    databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
                    appContext.Master.Databases.ConvertMetadataToProject(database.ID, databaseMetadata);
                }
                else
                {
                    // A transient Database entity is built from the repository record, because
                    // DesignFactory works on the master model type.
                    var database2 = new Models.Master.Database
                    {
                        DisplayName = database.Title,
                        Name = database.Name,
                        ID = database.ID,
                        GlobalID = database.GlobalID,
                        BuildViewsStrategy = GetBuildViewsStrategyName()
                    };
                    var project = new DesignFactory().CreateNewDesign(database2);
                    VersionCreationContext.Create(new DatabaseProjectVersion
                    {
                        DatabaseID = database.ID,
                        Number = 1,
                        ModifiedOn = DateTime.UtcNow,
                        Project = project.ToString()
                    });
                }

                // Runs on both branches once the project exists. An exception from either branch
                // skips it and is logged before being returned.
                appContext.Master.Databases.SetDatabaseNameToFormalName(database.ID);
            }
            catch (Exception ex)
            {
                ApplicationErrorLogger.LogException(ex);
                return ExceptionResult(ex);
            }

            return Json(new { id = database.ID });
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult CreateDatabase(string databaseTitle, bool isFinanceDatabase = false)
        {
            try
            {
                Authorise("Databases");

                // The designer database is created with the given title and finance flag, then
                // reloaded from the master context so the changes below are tracked there.
                var newDatabase = DatabaseStore.CreateNewDesignerDatabase(databaseTitle, isFinanceDatabase);
                var database = master.Databases.Find(newDatabase.ID);

                // A rolling 12-month period is added only when the creation step left the database
                // without any defined period.
                if (!database.DefinedPeriods.Any())
                {
                    AppContext.Master.DefinedPeriods.Create(DefinedPeriodHelpers.CreateRolling12Months(database.ID));
                }

                // The creating user gets both access and ownership, so they can open and manage
                // the new database straight away.
                database.AddUserAccess(master.User, master);
                database.Owners.Add(master.User);

                Dorlavex.Master.Models.Project.Project project;
                var designFactory = new DesignFactory();
                // Finance databases start from the finance design template; all others start from
                // the generic new design.
                if (isFinanceDatabase)
                {
                    project = designFactory.CreateFinanceDesign(database);
                }
                else
                {
                    project = designFactory.CreateNewDesign(database);
                }

                // Version 1 carries the serialised project and records the requesting user as its
                // author.
                var version = new Models.Master.Version()
                {
                    DatabaseID = database.ID,
                    ModifiedOn = DateTime.UtcNow,
                    Number = 1,
                    Project = project.ToString(),
                    UserID = AuthorisationRequestor.ID,
                    ModifiedBy = AuthorisationRequestor.Username
                };
                master.Versions.Add(version);

                master.AddDatabaseCreateLog(master.User, database);
                // One save persists the owner link, the version and the creation log entry
                // together.
                master.SaveChanges();

                return Json(new
                {
                    success = true,
                    id = database.ID
                });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        public JsonResult FetchBuildViewsStrategy(int databaseID)
        {
            // Access is checked for design rights on this specific database, not through the
            // generic "Databases" permission.
            DatabaseAuthoriser.AuthoriseDesignByID(databaseID);
            var buildViews = Dorlavex.Master.Helpers.DatabaseBuild.BuildViewsStrategy.Create(master.Databases.Find(databaseID).BuildViewsStrategy);
            // A stored strategy name that BuildViewsStrategy.Create recognises is returned as is.
            // Otherwise the default is "OnTestOff" for cloud organisations and "OffTestOn" for
            // others.
            var buildViewsStrategyName = buildViews.HasValue ? buildViews.Value.Name : AppContext.Master.Organisation.IsCloud ? Dorlavex.Master.Helpers.DatabaseBuild.BuildViewsStrategy.NameLookup["OnTestOff"] : Dorlavex.Master.Helpers.DatabaseBuild.BuildViewsStrategy.NameLookup["OffTestOn"];
            return Json(buildViewsStrategyName, JsonRequestBehavior.AllowGet);
        }


        [HttpGet]
        public ActionResult DatabaseMetadata(int databaseID)
        {
            Authorise();

            var database = master.Databases.Find(databaseID);
            // The master connection is used only to test readiness and is disposed before the
            // fallback response.
            using (var sqlConnection = MasterSqlConnectionCache.WrappedSqlConnection)
            {
                if (database.IsReady(sqlConnection))
                {
                    var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
                    // The metadata is serialised by its own ToJson and sent as raw content, not
                    // passed through the Json serializer.
                    return Content(databaseMetadata.ToJson(), "application/json");
                }
            }

            // An empty object tells the caller that no metadata is available yet.
            return Json(new { }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult DeleteView(List<int> views)
        {
            try
            {
                Authorise("Databases");

                if (views == null)
                {
                    // The error is keyed to the "Name" field, as in the other actions, even though
                    // the request carries only ids.
                    return InvalidResult("Name", Language.NoIDsPassedToController);
                }

                // Remove multi-view selection
                foreach (int id in views)
                {
                    // Single throws when an id has no custom view. The exception is caught below
                    // before SaveChanges runs, so none of the requested views is deleted in that
                    // case.
                    CustomView customView = master.CustomViews.Single(cv => cv.ID == id);
                    master.CustomViews.Remove(customView);
                }

                master.SaveChanges();
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        public ActionResult Index(int id)
        {
            Authorise("Databases");

            var database = master.Databases.Find(id);
            // Both flags are computed for the view and are not saved. IsDesigned means any version
            // exists, and the second flag requires a version numbered above zero.
            database.IsDesigned = master.Versions.Where(v => v.DatabaseID == id).Any();
            database.HasVersionWithNumberGreaterThanZero = master.Versions.Where(v => v.DatabaseID == id && v.Number > 0).Any();

            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

            // The view receives null instead of metadata that reports itself unavailable.
            ViewBag.DatabaseMetadata = !databaseMetadata.IsAvailable ? null : databaseMetadata;

            return View("Index", database);
        }

        [HttpGet]
        public JsonResult PropertyValues(int id, string dimension, string property, string filter, bool noLimit)
        {
            Authorise();

            var showNotice = false;
            // Result lists are capped at 100 values unless noLimit is set, in which case the cap
            // becomes the full unfiltered count and the notice never shows.
            var maxItems = 100;
            var database = master.Databases.Single(d => d.ID == id);

            using (var sqlConnection = DorlavexMaster.SqlConnection(database.Name))
            {
                var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
                // Single throws if the metadata has no dimension with exactly this name.
                var currentDimension = databaseMetadata.Dimensions.Single(dim => dim.Name == dimension);

                var strings = Models.Master.Database.GetPropertyValues(sqlConnection, databaseMetadata, currentDimension.Name, property);

                // Apply filter

                maxItems = (noLimit) ? strings.Count : maxItems;
                if (!String.IsNullOrWhiteSpace(filter))
                {
                    // Matching is a case-insensitive substring test. Taking one more than the cap
                    // lets the limit step below tell that matches were cut off: with 150 matches
                    // and a cap of 100, 101 are kept.
                    strings = strings.Where(s => s.ToLower().Contains(filter.ToLower()))
                                    .Take(maxItems + 1)
                                    .ToList();
                }

                // Apply limit
                if (strings != null && strings.Count > maxItems)
                {
                    showNotice = true;
                    strings = strings.Take(maxItems)
                                    .ToList();
                }

                // The limit is returned so the client can describe how many values are shown.
                return Json(new
                {
                    values = strings,
                    showNotice,
                    limit = maxItems,
                }, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpPost]
        public JsonResult FetchDefaultSplit(int id)
        {
            try
            {
                // No authorisation check runs here. A missing setting or an empty value both
                // produce an empty string for the client.
                var defaultSplit = master.Settings.SingleOrDefault(d => d.DatabaseID == id && d.Name == "DefaultSplit");

                if (defaultSplit == null)
                {
                    return Json("");
                }

                if (String.IsNullOrEmpty(defaultSplit.Value))
                {
                    return Json("");
                }

                var splitStr = defaultSplit.Value;
                var splitResponse = Dorlavex.QueryModels.RestrictionXml.FromXml(splitStr);
                // Empty collections become null unless the stored text names that element. An
                // element written empty keeps its empty list, while one never written is reported
                // as absent.
                if ((splitResponse.Dimensions?.Count == 0) && !splitStr.Contains("Dimensions"))
                {
                    splitResponse.Dimensions = null;
                }

                if ((splitResponse.Streams?.Count == 0) && !splitStr.Contains("Streams"))
                {
                    splitResponse.Streams = null;
                }

                if ((splitResponse.Measures?.Count == 0) && !splitStr.Contains("Measures"))
                {
                    splitResponse.Measures = null;
                }

                // DimensionSplitCriteria is nulled whenever it is empty, without checking the
                // stored text.
                if (splitResponse.DimensionSplitCriteria?.Count == 0)
                {
                    splitResponse.DimensionSplitCriteria = null;
                }

                return Json(splitResponse);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult SaveDatabase([System.Web.Http.FromUri] DatabaseParameters databaseParameters)
        {
            // The owner identifiers are resolved before the database is touched, because the
            // authoriser takes the resolved ids into account.
            var userIdsResult = LookupUserIds(databaseParameters.OwnerIDs, GlobalIdentifierLookup);
            var intUserIds = userIdsResult?.Select(userId => userId.Value);

            DatabaseAuthoriser.AuthoriseLegacySaveByID(databaseParameters.ID, userIdsResult);

            try
            {
                if (databaseParameters.Split == null)
                {
                    return ExceptionResult(new Exception(Language.NoRestrictionDefined));
                }

                // Restrictions longer than 4000 characters are refused before anything is changed.
                if (databaseParameters.Split.Length > 4000)
                {
                    return ExceptionResult(new Exception(Language.RestrictionLengthCanNotBeGreaterThan4000Characters));
                }

                var database = master.Databases.Find(databaseParameters.ID);
                var updateSettings = new SettingsManager<Setting>(database);
                // Databases tied to a solution keep their display name, boolean settings and
                // owners. Only the Dorlavex-only storage settings and the split below can change
                // for them.
                if (database.Solution == null)
                {
                    database.DisplayName = databaseParameters.DisplayName;

                    updateSettings.SetBooleanSetting("HideTotal", databaseParameters.HideTotal);
                    updateSettings.SetBooleanSetting("DefaultMonthToDate", databaseParameters.DefaultMonthToDate);
                    updateSettings.SetBooleanSetting("ShowNetZero", databaseParameters.ShowNetZero);

                    // Owners are rewritten only when the requested set differs from the current
                    // one. Passing the same owners in another order leaves the collection
                    // untouched.
                    if (!userIdsResult.SetEquals(database.Owners.Select(owner => UserId.From(owner.ID))))
                    {
                        database.Owners.Clear();
                        database.Owners.AddMany(master.Users.Where(user => intUserIds.Contains(user.ID)));
                    }

                    // UseABSwapMethod can be set only by Dorlavex users, and then only for
                    // databases without a solution.
                    if (master.User.IsDorlavex)
                    {
                        updateSettings.SetBooleanSetting("UseABSwapMethod", databaseParameters.UseABSwapMethod);
                    }
                }

                // File paths and size limits are stored as strings. The sizes go under names
                // ending in "GB", as given by the client.
                if (master.User.IsDorlavex)
                {
                    updateSettings.Update("MDFPath", databaseParameters.MDFPath);
                    updateSettings.Update("LDFPath", databaseParameters.LDFPath);
                    updateSettings.Update("MaxDataSizeGB", databaseParameters.MaxDataSize.ToString());
                    updateSettings.Update("MaxLogSizeGB", databaseParameters.MaxLogSize.ToString());
                }

                // The client posts the split as JSON. Empty collections are nulled so that they
                // are not stored as empty elements.
                var splitObj = JsonConvert.DeserializeObject<RestrictionXml>(databaseParameters.Split);
                if (splitObj.Dimensions?.Count == 0)
                {
                    splitObj.Dimensions = null;
                }

                if (splitObj.Streams?.Count == 0)
                {
                    splitObj.Streams = null;
                }

                if (splitObj.Measures?.Count == 0)
                {
                    splitObj.Measures = null;
                }

                if (splitObj.DimensionSplitCriteria?.Count == 0)
                {
                    splitObj.DimensionSplitCriteria = null;
                }

                var defaultSplit = master.Settings
                    .SingleOrDefault(d => d.DatabaseID == databaseParameters.ID && d.Name == "DefaultSplit");
                if (defaultSplit == null)
                {
                    // A "{}" split means no default split, so no setting is created when none
                    // exists.
                    if (databaseParameters.Split != "{}")
                    {
                        var setting = new Setting
                        {
                            Name = "DefaultSplit",
                            Value = splitObj.ToString(),
                            DatabaseID = databaseParameters.ID
                        };
                        master.Settings.Add(setting);
                    }
                }
                else
                {
                    // Clearing deletes the stored setting. The early return still saves, so
                    // display name and owner changes made above are persisted as well.
                    if (databaseParameters.Split == "{}")
                    {
                        master.Settings.Remove(defaultSplit);
                        master.SaveChanges();
                        return Json(new { success = true });
                    }

                    // The value is stored through ToString, and FetchDefaultSplit later reads it
                    // back with RestrictionXml.FromXml.
                    defaultSplit.Value = splitObj.ToString();
                }

                master.SaveChanges();
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost, DorlavexAntiForgery]
        public JsonResult SplitDelete(int databaseID)
        {
            try
            {
                Authorise("Databases");

                master.Databases.Find(databaseID);

                var defaultSplit = master.Settings
                    .SingleOrDefault(d => d.DatabaseID == databaseID && d.Name == "DefaultSplit");
                // Deleting a split that does not exist still reports success.
                if (defaultSplit != null)
                {
                    master.Settings.Remove(defaultSplit);
                    master.SaveChanges();
                }
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        public ActionResult Report(int id)
        {
            Authorise("Databases");

            var database = master.Databases.Find(id);
            var viewModel = new AdministrationDatabaseReportViewModel
            {
                Database = database,
                DatabaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name),
                FromDate = master.User.GetUserDate()
            };

            return View("Report", viewModel);
        }

        [HttpGet]
        public JsonResult UsageChart(int id, int period)
        {
            try
            {
                Authorise("Databases");

                var database = master.Databases.Find(id);
                var databaseDisplayName = database.DisplayName;

                var days = new List<string>();
                // A period of 0 means the default of 28 days.
                if (period == 0)
                {
                    period = 28;
                }

                // For period 28, i runs from 27 down to 0, and AddDays(-i + 1) yields dates from
                // 26 days before today up to one day after today, oldest first.
                for (int i = period - 1; i >= 0; i--)
                {
                    days.Add(DateTime.UtcNow.Date.AddDays(-i + 1).ToString("yyyy-MM-dd"));
                }

                var labels = new List<object>();

                foreach (var day in days)
                {
                    var count = 0;

                    // The query is built inside the loop, so activity rows are read again for
                    // every day. Rows with a null Count are excluded, which makes the int cast
                    // below safe.
                    var logActivities = master.LogActivities.Where(l => l.DatabaseID == id && l.Count != null);

                    foreach (var l in logActivities)
                    {
                        // Rows are matched by formatting their date the same way as the day label,
                        // so every row that falls on that calendar day is summed.
                        if (l.Date.ToString("yyyy-MM-dd") == day)
                        {
                            count += (int)l.Count;
                        }
                    }
                    // Each day produces one chart point; days without activity get a count of 0.
                    labels.Add(new { date = day, name = databaseDisplayName, count = count, text = count.ToString(), title = Language.Count });
                }

                return Json(new { labels = labels }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public JsonResult ViewGrid(Table.Request request, int databaseID)
        {
            Authorise("Databases");

            var database = master.Databases.Find(databaseID);
            var dataTable = new DataTable();
            dataTable.Columns.Add("ID", typeof(int));
            dataTable.Columns.Add("Type", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Owner", typeof(string));
            foreach (var customView in database.CustomViews)
            {
                var row = dataTable.NewRow();
                row["ID"] = customView.ID;
                // A custom view with no dimension is listed as a "Mode" view, and one bound to a
                // dimension as a "Property" view.
                row["Type"] = string.IsNullOrEmpty(customView.Dimension) ? "Mode" : "Property";
                row["Name"] = customView.Name;

                // Views without an owner leave the Owner cell empty.
                if (customView.OwnerID.HasValue)
                {
                    row["Owner"] = customView.Owner.DisplayName;
                }

                dataTable.Rows.Add(row);
            }

            // ID is the key field so that rows can be identified, but it is hidden from display.
            // The other column titles are localised.
            var table = new Table(dataTable)
            {
                KeyField = "ID"
            };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Type").Title = Language.Type;
            table.Columns.Single(c => c.Name == "Name").Title = Language.Name;
            table.Columns.Single(c => c.Name == "Owner").Title = Language.Owner;
            // The request is applied to the built table through Table.Process.
            return Json(table.Process(dataTable, request));
        }

        private void CreateDefinedPeriods(Models.Master.Database database)
        {
            var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            // Standard month-based databases get five periods: rolling 12 months, current month,
            // previous month, last 3 months and year to date.
            if (databaseMetadata.PeriodTypes.Any(p => p.Name == "Month") && !databaseMetadata.IsSearch && !databaseMetadata.IsSingle)
            {
                AppContext.Master.DefinedPeriods.CreateMany(new List<Dorlavex.Master.Models.DefinedPeriod>()
                {
                    DefinedPeriodHelpers.CreateRolling12Months(database.ID),
                    DefinedPeriodHelpers.CreateCurrentMonth(database.ID),
                    DefinedPeriodHelpers.CreatePreviousMonth(database.ID),
                    DefinedPeriodHelpers.CreateLast3Months(database.ID),
                    DefinedPeriodHelpers.CreateYearToDate(database.ID)
                });
            }

            // Search and single databases instead get one "Default" period based on the last 3
            // months. Databases without a Month period type that are neither search nor single get
            // no periods.
            if (databaseMetadata.IsSearch || databaseMetadata.IsSingle)
            {
                var definedPeriod = DefinedPeriodHelpers.CreateLast3Months(database.ID);
                definedPeriod.Name = Language.Default;

                // The period type is picked in order of preference: Month, then Year, then Day,
                // and 0 when none of these exists.
                if (databaseMetadata.PeriodTypes.Any(p => p.Name == "Month"))
                {
                    definedPeriod.PeriodTypeID = (int)Dorlavex.Query.DefaultPeriodType.Month;
                }
                else if (databaseMetadata.PeriodTypes.Any(p => p.Name == "Year"))
                {
                    definedPeriod.PeriodTypeID = (int)Dorlavex.Query.DefaultPeriodType.Year;
                }
                else if (databaseMetadata.PeriodTypes.Any(p => p.Name == "Day"))
                {
                    definedPeriod.PeriodTypeID = (int)Dorlavex.Query.DefaultPeriodType.Day;
                }
                else
                {
                    definedPeriod.PeriodTypeID = 0;
                }

                AppContext.Master.DefinedPeriods.Create(definedPeriod);
            }
        }

        private string GetBuildViewsStrategyName()
        {
            // On-premise organisations get NO_ACTION, and cloud organisations get
            // ALLOW_MATERIALISATION.
            if (!AppContext.Master.Organisation.IsCloud)
            {
                return Dorlavex.Master.Helpers.DatabaseBuild.BuildViewsStrategy.NO_ACTION.Name;
            }

            return Dorlavex.Master.Helpers.DatabaseBuild.BuildViewsStrategy.ALLOW_MATERIALISATION.Name;
        }
    }
}
