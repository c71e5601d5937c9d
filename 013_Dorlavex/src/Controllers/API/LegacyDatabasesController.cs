/*
 * HTTP endpoints under api/legacy/databases that queue and cancel database builds, delete
 * databases, and read database records, metadata, build logs, sub-databases and build schedules.
 * Every action uses injected repositories and contexts, or opens a master context for the length
 * of one request. Reads answer 404 or throw when a database ID matches nothing. Several reads pass
 * their permission check through LegacyApiAuthzHelper along with a warning logger and a feature
 * flag, so the outcome of the check depends on that flag. Listing endpoints put the total item
 * count in response headers through AddEnumerableHeaders before they return the items.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Collections.Generic;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Dorlavex.Models.WebApi;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Constants;
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Swagger;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.SharedModels;
using Shared.App.Session;
using Shared.Extensions;
using Shared.Helpers;
using Dorlavex.Controllers.API.Actions;
using LogBuild = Dorlavex.Master.Models.LogBuild;

namespace Dorlavex.Controllers.API;

[RoutePrefix("api/legacy/databases")]
public class LegacyDatabasesController : BaseApiController
{
    private IBuildJobService BuildJobService { get; }
    private IMasterDatabaseMapper MasterDatabaseMapper { get; }
    private IVersionContext Version { get; }
    private IVersionCreationContext VersionCreationContext { get; }
    private IAuthorisationRequestor AuthorisationRequestor { get; }
    private ISubdomainProvider SubdomainProvider { get; }
    private ILogBuildContext LogBuild { get; }
    private ISessionPrincipalProvider SessionPrincipalProvider { get; }
    private IDatabaseRepository DatabaseRepository { get; }
    private IDatabaseAuthoriser DatabaseAuthoriser { get; }
    private IFeatureFlagRepository FeatureFlagRepository { get; }

    /// <summary>
    /// Every dependency comes in through the constructor and is held in a get-only property, so the
    /// services cannot change for the life of the controller.
    /// </summary>
    public LegacyDatabasesController(
        IMasterDatabaseMapper masterDatabaseMapper,
        IBuildJobService buildJobService,
        IVersionContext version,
        IVersionCreationContext versionCreationContext,
        IAuthorisationRequestor user,
        ISubdomainProvider subdomainProvider,
        ILogBuildContext logBuild,
        ISessionPrincipalProvider sessionPrincipalProvider,
        IDatabaseRepository databaseRepository,
        IDatabaseAuthoriser databaseAuthoriser,
        IFeatureFlagRepository featureFlagRepository)
    {
        MasterDatabaseMapper = masterDatabaseMapper;
        BuildJobService = buildJobService;
        Version = version;
        VersionCreationContext = versionCreationContext;
        AuthorisationRequestor = user;
        SubdomainProvider = subdomainProvider;
        LogBuild = logBuild;
        SessionPrincipalProvider = sessionPrincipalProvider;
        DatabaseRepository = databaseRepository;
        DatabaseAuthoriser = databaseAuthoriser;
        FeatureFlagRepository = featureFlagRepository;
    }

    [HttpPost]
    [Route("{databaseID:int}/build")]
    public DatabaseProjectVersion Build(int databaseID, Project project, int basedOnVersionNumber = 0,
        bool logDataConversionWarnings = false)
    {
        Logger.Info("Queue build: api/legacy/databases/{database.id}/build", databaseID);

        // Two names are read here: the session principal's name, which may be null, and the
        // requestor's username. The ModifiedBy line below uses both.
        var userName = SessionPrincipalProvider.FindSessionPrincipal()?.Name;
        var username = AuthorisationRequestor.Username;

        var incomingVersion = new DatabaseProjectVersion
        {
            DatabaseID = databaseID,
            ModifiedOn = DateTime.UtcNow,
            ModifiedBy = username == "dorlavex" ? (userName == null ? "dorlavex" : "dorlavex (" + userName + ")") : username,
            Project = project.ToString(),
            UserID = AuthorisationRequestor.ID,
            Number = basedOnVersionNumber,
        };


        // The version is recorded before the build is queued, and the value this call returns is
        // what the endpoint sends back, not incomingVersion.
        var createdVersion = VersionCreationContext.CreateIfUnique(incomingVersion, false);

        var buildRequest = new BuildRequest(databaseID, DatabaseBuildRequestType.ON_DEMAND);
        var options = new BuildRequestOptions(logDataConversionWarnings);

        
        BuildJobService.QueueBuildSynchronously(SubdomainProvider.Subdomain, buildRequest, options, true);

        return createdVersion;
    }

    /// <summary>
    /// This overload checks the administration permission once, before it queues anything. If the
    /// check fails, no build in the list is queued.
    /// </summary>
    [HttpPost]
    [Route("build")]
    public void Build(IEnumerable<int> databaseIDs, bool logDataConversionWarnings = false)
    {
        var stringDatabaseIds = string.Join(", ", databaseIDs);
        Logger.Info("Queue build: api/legacy/databases/build with IDs {database.ids}.", stringDatabaseIds);
            
        AuthorisationRequestor.Authorise("Administration_Databases");
            
        // One options object is shared by every request in the loop. Each ID gets its own
        // ON_DEMAND request, so duplicate IDs are queued more than once and an empty list queues
        // nothing.
        var options = new BuildRequestOptions(logDataConversionWarnings);
        foreach (var databaseID in databaseIDs)
        {
            var buildRequest = new BuildRequest(databaseID, DatabaseBuildRequestType.ON_DEMAND);
            BuildJobService.QueueBuildSynchronously(SubdomainProvider.Subdomain, buildRequest, options, true);
        }
    }

    /// <summary>
    /// Cancelling is handed to a CancelDatabaseBuild action object, which is built for each call
    /// from the repository, the master database set and the build job service.
    /// </summary>
    [HttpPost]
    [Route("{databaseID}/cancel")]
    public void Cancel(int databaseID) =>
        new CancelDatabaseBuild(DatabaseRepository, AppContext.Master.Databases, BuildJobService).Handle(databaseID);

    [HttpDelete]
    [Route("{id}")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    public void Delete(int id)
    {
        DatabaseRepository.Delete(id);
    }

    /// <summary>
    /// The IDs are bound from the query string, so a request like ?ids=3&amp;ids=7 gives the list
    /// [3, 7].
    /// </summary>
    [HttpDelete]
    [Route("")]
    public void Delete([FromUri] List<int> ids)
    {
        DatabaseRepository.Delete(ids);
    }

    [LegacyExceptionFilter]
    [HttpGet]
    [Route("{id}")]
    public IHttpActionResult GetDatabase(int id, bool includeBuildInfo = false)
    {
        using var master = DorlavexMaster.Instance();

        // The read permission check runs before any database query is made. The warning lambda
        // runs only if the helper decides to log an unauthorised caller.
        LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
            authzAction: () => AuthorisationRequestor.Authorise("Administration_Databases"),
            logUnauthorisedCaller: () => Logger.Warn("api/legacy/databases/id endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", AppContext.Organisation.ID, AppContext.Username, id),
            featureFlagEnabled: FeatureFlagRepository.Feature_LegacyApiAuthN
        );

        // IsDesigned is worked out in the same query as the database row. A database counts as
        // designed when at least one version row references its ID.
        var maybeDatabase = master.Databases
            .Where(d => d.ID == id)
            .Select(d => new
            {
                d,
                IsDesigned = master.Versions.Any(v => v.DatabaseID == d.ID)
            })
            .FirstOrDefault();

        // FirstOrDefault returns null when no row matches, so the null-conditional turns a missing
        // ID into a null database and then a 404.
        var database = maybeDatabase?.d;

        if (database == null)
        {
            return NotFound();
        }

        return Ok(MasterDatabaseMapper.MasterDatabaseToViewModel(database, AppContext.Cache, maybeDatabase.IsDesigned, includeBuildInfo, false));
    }

    /// <summary>
    /// One static NLog logger, named after this class, is shared by every request.
    /// </summary>
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The nullable filters have three states. Null means the filter is not applied, and a value
    /// turns the filter on.
    /// </summary>
    public class ApiDatabaseRequest : PageRequest
    {
        public bool IncludeMetadata { get; set; }
        public string Search { get; set; }
        public bool? ExcludeFinancialDatabases { get; set; }
        public bool? ExcludeNullDesignedDatabases { get; set; }
        public int? ExcludeDatabaseById { get; set; }
    }

    [LegacyExceptionFilter]
    [HttpGet]
    [Route("")]
    public IEnumerable<DatabaseViewModel> GetDatabases([FromUri] ApiDatabaseRequest request)
    {
        using var master = DorlavexMaster.Instance();

        // AsEnumerable makes every filter below run in memory over all databases. This lets
        // Contains use a case-insensitive StringComparison.
        var databaseQuery = master.Databases
            .Select(d => new
            {
                d,
                IsDesigned = master.Versions.Any(v => v.DatabaseID == d.ID)
            })
            .AsEnumerable();

        if (!string.IsNullOrEmpty(request?.Search))
        {
            databaseQuery = databaseQuery.Where(x => x.d.DisplayName.Contains(request.Search, StringComparison.InvariantCultureIgnoreCase));
        }

        if (request?.ExcludeNullDesignedDatabases == true)
        {
            // Only an explicit true applies this filter. False and null both leave databases with
            // no VersionID in the result.
            databaseQuery = databaseQuery.Where(x => x.d.VersionID != null);
        }

        if (request?.ExcludeDatabaseById != null)
        {
            databaseQuery = databaseQuery.Where(x => x.d.ID != request.ExcludeDatabaseById);
        }

        if (request?.ExcludeFinancialDatabases != null)
        {
            // The flag is compared directly with IsFinance. True keeps only non-finance databases,
            // and false keeps only finance databases.
            databaseQuery = databaseQuery.Where(x => x.d.IsFinance != request.ExcludeFinancialDatabases);
        }

        // The count is taken after filtering and before mapping and sorting, so the header reports
        // the size of the filtered set.
        AddEnumerableHeaders(databaseQuery.Count());

        var databases = databaseQuery.Select(o => MasterDatabaseMapper.MasterDatabaseToViewModel(o.d, AppContext.Cache, o.IsDesigned, false, request?.IncludeMetadata ?? false));

        // The sort column is checked against DatabaseViewModel's properties, ignoring case, before
        // it goes into the Dynamic LINQ order string. For example, "displayName" with
        // SortDescending becomes "displayName DESC".
        if (!string.IsNullOrEmpty(request?.SortColumn) && typeof(DatabaseViewModel).HasProperty(request.SortColumn, StringComparison.CurrentCultureIgnoreCase))
        {
            return databases.AsQueryable()
                .OrderBy(request.SortColumn + " " + (request.SortDescending ? "DESC" : "ASC"))
                .ToList();
        }
        
        // When the sort column is missing or does not match a property, the list is sorted by
        // DisplayName in ascending order.
        return databases.OrderBy(x => x.DisplayName).ToList();
        
    }

    [LegacyExceptionFilter]
    [HttpGet]
    [PascalCasing]
    [Route("{id}/metadata")]
    public DatabaseMetadata GetMetadata(Identity.Identifier<Identity.DatabaseId, Identity.DatabaseGuid> id)
    {
        // The identifier may be an ordinal ID or a GUID form. Both the authorisation check and the
        // lookup below use the resolved ordinal value.
        var databaseId = LookupDatabaseOrdinalId(id);
        LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
            authzAction: () => DatabaseAuthoriser.AuthoriseReadByID(databaseId.Value),
            logUnauthorisedCaller: () => Logger.Warn("api/legacy/databases/id/metadata endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", AppContext.Organisation.ID, AppContext.Username, id),
            featureFlagEnabled: FeatureFlagRepository.Feature_LegacyApiAuthN
        );

        var databaseName = DatabaseRepository.GetByID(databaseId.Value).Name;

        // Metadata is cached by database name, not by ID. The name is looked up first, and the
        // cache returns an existing entry or builds a new one.
        return AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(databaseName);
    }

    [HttpGet]
    [Route("{databaseID}/schedule")]
    public BuildSchedule GetSchedule(int databaseID)
    {
        // The schedule is kept as JSON on the database record and parsed again on every read.
        var scheduleJson = DatabaseRepository.GetByID(databaseID).BuildScheduleJSON;

        return BuildSchedule.FromJson(scheduleJson);
    }

    [LegacyExceptionFilter]
    [HttpGet]
    [Route("{id}/build-logs")]
    public IEnumerable<LogBuild> GetBuildLogs(int id, int skip = 0, int take = 0, string sortColumn = "endTime", bool sortDescending = true, [FromUri] List<string> properties = null)
    {
        using var master = DorlavexMaster.Instance();

        LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
            authzAction: () => AuthorisationRequestor.Authorise("Administration_Databases"),
            logUnauthorisedCaller: () => Logger.Warn("api/legacy/databases/id/build-logs endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", AppContext.Organisation.ID, AppContext.Username, id),
            featureFlagEnabled: FeatureFlagRepository.Feature_LegacyApiAuthN
        );

        // A missing database throws a localised exception here instead of returning 404. The
        // exception filter on this action handles the thrown exception.
        var database = DatabaseRepository.GetByID(id);
        if (database == null)
        {
            throw new Exception(MultiLingual.LanguageResources.Language.DatabaseDoesNotExist);
        }
            
        // The query parameters are copied into a PageRequest, so paging and sorting are applied by
        // the log context, not in this method.
        var pageRequest = new PageRequest
        {
            SortColumn = sortColumn,
            SortDescending = sortDescending,
            Skip = skip,
            Take = take,
        };

        var result = LogBuild.GetAllForDatabase(id, pageRequest);

        // The header gets the total count reported by the log context, not the size of the page
        // that is returned.
        AddEnumerableHeaders(result.TotalCount);

        return result.Results;
    }
    
    [LegacyExceptionFilter]
    [HttpGet]
    [PascalCasing]
    [Route("{id}/sub-databases")]
    public IEnumerable<string> GetSubDatabases(int id)
    {
        using var master = DorlavexMaster.Instance();
        
        LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
            authzAction: () => DatabaseAuthoriser.AuthoriseReadByID(id),
            logUnauthorisedCaller: () => Logger.Warn("api/legacy/databases/id/sub-databases endpoint accessed without required auth (STAR-380) Org: {organisation.id}, User: {username}, Database ID: {database.id}", AppContext.Organisation.ID, AppContext.Username, id),
            featureFlagEnabled: FeatureFlagRepository.Feature_LegacyApiAuthN
        );

        var database = master.Databases.Find(id);

        // The SQL connection is opened separately from the master context and is disposed when the
        // method returns.
        using var connection = DorlavexMaster.SqlConnection();
        return database.GetSubDatabases(connection);

    }

    [HttpPut]
    [Route("{databaseID}/schedule")]
    public BuildSchedule PutSchedule(int databaseID, BuildSchedule schedule)
    {
        // The schedule is written first and then read back from the repository, so the response
        // shows the stored JSON form, not the object the caller sent.
        AppContext.Master.Databases.UpdateSchedule(databaseID, schedule);

        var scheduleJson = DatabaseRepository.GetByID(databaseID).BuildScheduleJSON;

        return BuildSchedule.FromJson(scheduleJson);
    }
}
