/*
 * Serves query endpoints for one database: table data, entity lists, measure formatting, query
 * customisation and timing runs. Each data action copies its request body into a query object and
 * hands it to a handler built from appContext and master. The handler's result is returned with a
 * status from GetStatusCode. The injected contexts are used only by the handlers that need them.
 * The anonymous favourite and dashboard routes take a plain integer database id, while the main
 * data routes first resolve an Identifier through LookupDatabaseOrdinalId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NLog;
using Dorlavex.Cache;
using Dorlavex.Controllers.API.Serialisation;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.CellComments;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Dorlavex.Models.QueryExecution;
using Dorlavex.Models.QueryExecution.ListEntities;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.Query.ListEntities;
using Dorlavex.QueryModels;
using Dorlavex.Security.Filters;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API.Databases.Query
{
    /// <summary>
    /// Every route below is appended to this prefix, and its databaseID segment binds to each
    /// action's databaseID parameter.
    /// </summary>
    [RoutePrefix("api/databases/{databaseID}/query")]
    [DorlavexExceptionFilter]
    public class QueryController : LegacyBaseApiController
    {
        /// <summary>
        /// Only GetDatabaseEntities writes to this logger, to warn when a dimension name does not
        /// match the metadata.
        /// </summary>
        private ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Favourites is used only by the external favourite handler, and Dashboards and Widgets
        /// only by the dashboard widget handler.
        /// </summary>
        public QueryController(IDatabaseAuthoriser databaseAuthoriser, IFavouriteContext favourites, IDashboardContext dashboards, IWidgetContext widgets, ICellCommentService cellCommentService)

        {
            DatabaseAuthoriser = databaseAuthoriser;
            Favourites = favourites;
            Dashboards = dashboards;
            Widgets = widgets;
            CellCommentService = cellCommentService;
        }

        /// <summary>
        /// Used only when a data request sets IncludeComments, to attach cell comments to the
        /// result.
        /// </summary>
        public ICellCommentService CellCommentService { get; }

        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        private IFavouriteContext Favourites { get; }

        private IDashboardContext Dashboards { get; }

        private IWidgetContext Widgets { get; }

        [HttpPost]
        [Route]
        [Description("Retrieves the database data for the selected database.")]
        public HttpResponseMessage GetDatabaseData(Identifier<DatabaseId, DatabaseGuid> databaseID, [FromBody] DatabaseDataRequest databaseDataRequest)
        {
            // Shares GetDatabaseDataResponse with GetDatabaseDataLocalized, so every query
            // parameter, including Skip, Take, RunAs and NoCache, reaches the handler.
            return GetDatabaseDataResponse(LookupDatabaseOrdinalId(databaseID), databaseDataRequest);
        }

        /// <summary>
        /// Binds databaseID as a plain int with no ordinal lookup, and passes only part of the
        /// request on.
        /// </summary>
        [DorlavexWebApiAuthoriseAnonymousFilter]
        [HttpPost]
        [Route("external-favourite")]
        [WebApiLanguageFilter]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        [Description("Retrieves favourite data for the selected database without auth.")]
        public HttpResponseMessage GetDatabaseDataExternalFavourite(int databaseID, [FromBody] DatabaseDataRequest databaseDataRequest)
        {
            return GetDatabaseDataExternalFavouriteResponse(databaseID, databaseDataRequest);
        }

        [DorlavexWebApiAuthoriseAnonymousFilter]
        [HttpPost]
        [Route("dashboard-widget/{dashboardID}/{widgetID}")]
        [WebApiLanguageFilter]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        [Description("Retrieves database data for the fs query on dashboard")]
        public HttpResponseMessage GetDatabaseDataFsDashboard(int databaseID, int dashboardID,
            int widgetID, [FromBody] DatabaseDataRequest databaseDataRequest)
        {
            // A caller counts as signed in only if authenticated with a type other than
            // "Anonymous", so identities set up under the anonymous filter count as signed out.
            var isUserSignedIn = User.Identity.IsAuthenticated && User.Identity.AuthenticationType != "Anonymous";

            // Only Query, Level, LevelFilters and UseCustomSortOrder are copied from the request;
            // Skip, Take, NoCache, RunAs, IncludeRawValues and IncludeComments are ignored on this
            // route.
            var query = new GetFsDashboardDatabaseResultQuery
            {
                Query = databaseDataRequest.Query,
                DatabaseID = databaseID,
                Level = databaseDataRequest.QueryParameters.Level,
                LevelFilters = databaseDataRequest.QueryParameters.LevelFilters,
                UseCustomSortOrder = databaseDataRequest.QueryParameters.UseCustomSortOrder,
                DashboardID = dashboardID,
                WidgetID = widgetID,
                IsUserSignedIn = isUserSignedIn,
            };

            var handler = new GetFsDashboardDatabaseResultQueryHandler(appContext, master, Dashboards, Widgets);
            var result = handler.Handle(query);
            return Request.CreateResponse(GetStatusCode(result), result);
        }

        /// <summary>
        /// Runs the same path as GetDatabaseData; only the language filter and naming-strategy
        /// attributes differ.
        /// </summary>
        [HttpPost]
        [Route("localized")]
        [WebApiLanguageFilter]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing]
        [Description("Retrieves localised database data for the selected database.")]
        public HttpResponseMessage GetDatabaseDataLocalized(Identifier<DatabaseId, DatabaseGuid> databaseID, [FromBody] DatabaseDataRequest databaseDataRequest)
        {
            return GetDatabaseDataResponse(LookupDatabaseOrdinalId(databaseID), databaseDataRequest);
        }

        [HttpGet]
        [Route("entities")]
        [Description("Gets all the entities for a database and dimension")]
        public DatabaseEntities GetDatabaseEntities(Identifier<DatabaseId, DatabaseGuid> databaseID, string dimensionName, string activityFilter = "Opportunities", Guid? dimensionGlobalId = null)
        {
            var ordinalDatabaseId = LookupDatabaseOrdinalId(databaseID);
            // Authorisation runs before any lookups, so an unauthorised caller never reaches the
            // user-database query.
            DatabaseAuthoriser.AuthoriseReadByID(ordinalDatabaseId.Value);

            // Single throws if the current user has no UserDatabase row for this database, or more
            // than one.
            var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == ordinalDatabaseId.Value);

            // When a global id is supplied, the dimension name comes from cached metadata. For
            // example, a caller sends "Region" while the dimension with that GlobalID is now named
            // "Area": a warning is logged and "Area" is used.
            if (dimensionGlobalId != null)
            {
                var databaseName = master.Databases.Single(db => db.ID == ordinalDatabaseId.Value).Name;
                var newDimensionName = appContext.Cache.DatabaseMetadataCache
                                            .GetOrGenerateValue(databaseName).Dimensions
                                            .SingleOrDefault(d => d.GlobalID == dimensionGlobalId)
                                            ?.Name;
                // If no metadata dimension has the GlobalID, the caller's name is kept unchanged.
                // SingleOrDefault throws if two dimensions share the GlobalID.
                if (newDimensionName != null)
                {
                    if (dimensionName != newDimensionName)
                    {
                        Logger.Warn("Dimension name mismatch, got {dimension.oldName} but expected {dimension.newName}", dimensionName, newDimensionName);
                    }

                    dimensionName = newDimensionName;
                }
            }

            var entities = new ListEntitiesForDatabaseAndDimension(appContext)
                .Handle(new ListEntitiesForDatabaseAndDimensionQuery
                {
                    ActivityFilter = activityFilter,
                    Dimension = dimensionName,
                    UserDatabase = userDatabase,
                });

            // Each listed entity keeps only its Name and Value; its properties are dropped here.
            return new DatabaseEntities()
            {
                Values = entities.Select(e => new DimensionEntity(e.Name, e.Value))
            };
        }

        [HttpGet]
        [Route("entity-properties")]
        [Description("Gets all the entities and properties for a database and dimension")]
        public IEnumerable<DimensionEntityWithProperties> GetDatabaseEntitiesWithProperties(int databaseID, string dimensionName, string activityFilter = "Opportunities")
        {
            // Takes an ordinal int id directly and, unlike GetDatabaseEntities, does no
            // dimension-name correction.
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            var userDatabase = master.User.UserDatabases.Single(udb => udb.DatabaseID == databaseID);

            var entities = new ListEntitiesForDatabaseAndDimension(appContext)
                .Handle(new ListEntitiesForDatabaseAndDimensionQuery
                {
                    ActivityFilter = activityFilter,
                    Dimension = dimensionName,
                    UserDatabase = userDatabase,
                });

            // The entity Value is returned as Code, together with its properties.
            return entities.Select(e => new DimensionEntityWithProperties(e.Value, e.Properties));
        }

        public record DimensionEntity(string Name, string Value);

        public record DimensionEntityWithProperties(string Code, IEnumerable<DatabaseEntityProperty> Properties);

        public class DatabaseEntities
        {
            public IEnumerable<DimensionEntity> Values { get; set; }
        }

        /// <summary>
        /// Replaces the current user's entire formatting set for one database. Existing entries are
        /// removed, one entry is added per submitted measure, and all changes are saved in a single
        /// SaveChanges call. A null Measures list throws in the loop after the removal has been
        /// staged but before it is saved.
        /// </summary>
        [HttpPost, Route("format-measures")]
        public HttpResponseMessage FormatMeasures(FormatMeasuresModel formatMeasuresRequest)
        {
            DatabaseAuthoriser.AuthoriseReadByID(formatMeasuresRequest.DatabaseID);
            // Rows are found through the user's own collection filtered by database and then
            // removed from the set, so other users' formatting is untouched.
            master.UserMeasureFormattings.RemoveRange(master.User.UserMeasureFormattings.Where(umf => umf.DatabaseID == formatMeasuresRequest.DatabaseID));

            foreach (var formatMeasure in formatMeasuresRequest.Measures)
            {
                var umf = new UserMeasureFormatting { Measure = formatMeasure.Name, DatabaseID = formatMeasuresRequest.DatabaseID, IsVisible = formatMeasure.IsVisible, FormatString = formatMeasure.FormatString };
                master.User.UserMeasureFormattings.Add(umf);
            }
            master.SaveChanges();
            // Cached query results are cleared only after saving, so later queries are not served
            // from results built before the formatting changed.
            appContext.Cache.QueryResultCache.Clear();
            return Request.CreateResponse(HttpStatusCode.OK, new { });
        }

        /// <summary>
        /// Query options sent in the request body. Skip and Take default to 0 and
        /// UseCustomSortOrder defaults to true when the body omits them.
        /// </summary>
        public class SimpleTableRequest
        {
            public int? Level { get; set; }
            public bool UseCustomSortOrder { get; set; } = true;
            public Dictionary<int, string> LevelFilters { get; set; }
            public int Skip { get; set; }
            public int Take { get; set; }
            public string RunAs { get; set; }
            public bool NoCache { get; set; }
            public bool IncludeComments { get; set; }
            public bool IncludeRawValues { get; set; }
        }

        public class DatabaseDataRequest
        {
            public QueryXml Query { get; set; }

            public SimpleTableRequest QueryParameters { get; set; }
        }

        public class FormatMeasuresModel
        {
            public int DatabaseID { get; set; }

            /// <summary>
            /// Fully qualified because SaveMeasureModel belongs to the other QueryController class
            /// in the Dorlavex.Controllers namespace.
            /// </summary>
            public List<Dorlavex.Controllers.QueryController.SaveMeasureModel> Measures { get; set; }
        }

        /// <summary>
        /// Rewrites the posted query for financial transactions as the current user, then adds
        /// placeholders for derived financial columns to the same result object before returning
        /// it.
        /// </summary>
        [HttpPost, Route("customise"), PascalCasing]
        [Description("Get query columns for transaction")]
        public HttpResponseMessage Customise(int databaseID, QueryXml query)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            // Find returns null for an unknown id, and database.ID would then throw before the
            // transformer is built.
            var database = master.Databases.Find(databaseID);
            var transformer =
                new CustomiseFsTransactionQuery(
                    appContext.Master.Query.QueryService,
                    query,
                    database.ID,
                    appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));

            // Result is read only after Process has run.
            transformer.Process(runAsUserID: master.User.ID);

            var result = transformer.Result;

            new AddPlaceholdersForDerivedFinancialColumns().Handle(new AddPlaceholdersForDerivedFinancialColumnsCommand
            {
                queryXml = result
            });

            return Request.CreateResponse(HttpStatusCode.OK, result);
        }

        /// <summary>
        /// Runs the query with caching and logging off, as the current user, and returns only the
        /// overall, query-engine and SQL durations.
        /// </summary>
        [HttpPost]
        [Route("benchmark")]
        public HttpResponseMessage Benchmark(int databaseID, QueryXml queryXml)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);

            var q = new GetClassicQueryResultFactory(appContext, master).Create();
            // Find is outside the try, but db.Name is read inside it, so an unknown database id
            // gives a 500 response carrying the null-reference message.
            var db = master.Databases.Find(databaseID);

            try
            {
                var result = q.Handle(new GetClassicQueryResultQuery
                {
                    CachePolicy = CachePolicy.Off,
                    DatabaseID = databaseID,
                    DatabaseName = db.Name,
                    DoLog = false,
                    QueryXml = queryXml,
                    RunAsUser = master.User
                });

                return Request.CreateResponse(HttpStatusCode.OK, new { duration = result.Duration, qedurationms = result.QueryResult.QeDuration, sqldurationms = result.QueryResult.SqlDuration });
            }
            catch (Exception e)
            {
                // Any failure becomes a 500 response with the exception message instead of passing
                // on to the exception filter.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { message = e.Message });
            }
        }

        /// <summary>
        /// The full data path: every SimpleTableRequest option is copied into the query. A null
        /// QueryParameters throws while the query is being built.
        /// </summary>
        private HttpResponseMessage GetDatabaseDataResponse(DatabaseId databaseID, DatabaseDataRequest request)
        {
            var query = new GetDatabaseDataResultQuery
            {
                Query = request.Query,
                DatabaseID = databaseID.Value,
                Level = request.QueryParameters.Level,
                LevelFilters = request.QueryParameters.LevelFilters,
                UseCustomSortOrder = request.QueryParameters.UseCustomSortOrder,
                Skip = request.QueryParameters.Skip,
                Take = request.QueryParameters.Take,
                NoCache = request.QueryParameters.NoCache,
                RunAs = request.QueryParameters.RunAs,
                IncludeRawValues = request.QueryParameters.IncludeRawValues,
            };

            var handler = new GetDatabaseDataResultQueryHandler(appContext, master);
            var result = handler.Handle(query);

            // Comments are added to the result after the handler runs and before the status is
            // chosen, so they do not affect the status code.
            if (request.QueryParameters.IncludeComments)
            {
                CellComments.AddCellCommentsToResult(appContext, CellCommentService, databaseID, request.Query, result);
            }

            return Request.CreateResponse(GetStatusCode(result), result);
        }

        /// <summary>
        /// Like the dashboard route, this copies only Query, Level, LevelFilters and
        /// UseCustomSortOrder. The Favourites context goes to the handler.
        /// </summary>
        private HttpResponseMessage GetDatabaseDataExternalFavouriteResponse(int databaseID, DatabaseDataRequest databaseDataRequest)
        {
            var query = new GetDatabaseDataResultQuery
            {
                Query = databaseDataRequest.Query,
                DatabaseID = databaseID,
                Level = databaseDataRequest.QueryParameters.Level,
                LevelFilters = databaseDataRequest.QueryParameters.LevelFilters,
                UseCustomSortOrder = databaseDataRequest.QueryParameters.UseCustomSortOrder,
            };

            var handler = new GetDatabaseDataExternalFavouriteResultQueryHandler(appContext, master, Favourites);
            var result = handler.Handle(query);
            return Request.CreateResponse(GetStatusCode(result), result);
        }

        /// <summary>
        /// Maps a result to an HTTP status. Non-error results give 200. For error results,
        /// DatabaseNotAuthorized gives 403 and DatabaseDoesNotExist gives 404; any other
        /// or unrecognised reason gives 500. For example, an ErrorReason of "DatabaseDoesNotExist"
        /// gives NotFound.
        /// </summary>
        private HttpStatusCode GetStatusCode(DatabaseDataResult result)
        {
            var statusCode = HttpStatusCode.OK;
            if (result is DatabaseDataErrorResult errorResult)
            {
                statusCode = HttpStatusCode.InternalServerError;
                // IsDefined with a string matches exact, case-sensitive member names. A reason
                // such as "databasedoesnotexist", or a numeric string such as "1", is therefore
                // not defined and stays 500.
                if (Enum.IsDefined(typeof(DatabaseDataErrorReason), errorResult.ErrorReason))
                {
                    var parsed = Enum.Parse(typeof(DatabaseDataErrorReason), errorResult.ErrorReason);
                    // This match always succeeds after Parse. Reasons other than the two cases
                    // below keep the 500 set above.
                    if (parsed is DatabaseDataErrorReason reason)
                    {
                        switch (reason)
                        {
                            case DatabaseDataErrorReason.DatabaseNotAuthorized:
                                statusCode = HttpStatusCode.Forbidden;
                                break;
                            case DatabaseDataErrorReason.DatabaseDoesNotExist:
                                statusCode = HttpStatusCode.NotFound;
                                break;
                        }
                    }
                }
            }

            return statusCode;
        }
    }
}
