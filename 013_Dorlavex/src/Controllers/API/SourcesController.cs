/*
 * Serves the HTTP API for sync sources. It covers creating, reading, updating and deleting
 * sources, their owners, items, views, logs and session summaries, and the endpoints a sync client
 * calls during a run: start, process, end, fail and cancel. It also handles upload and download of
 * sync config files and sync log files. Most actions first call an authoriser from
 * SourceAuthoriserContext, which refuses by throwing NotAuthorisedException, as the catch blocks
 * here rely on. Run actions branch on the processing-strategy setting: Default works through
 * AppContext.Master.Sources, and any other value goes to DeferredProcessingService. Source results
 * pass through ContextToApi, and list results go through ProcessRequestForMany, which sets
 * total-count headers.
 */
using Microsoft.AspNet.OData;
using NLog;
using OpenTelemetry.Trace;
using Dorlavex.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions.Settings;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.API;
using Dorlavex.Models.Swagger;
using Dorlavex.Models.Sync;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing;
using Dorlavex.Sync.Processing.Coordination;
using Dorlavex.Sync.Processing.Endpoints;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Server.UploadSession;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging.Instrumentation;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using Shared.Validation;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/sources")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
    public class SourcesController : BaseApiController
    {
        /// <summary>
        /// Sent as the reason phrase of the 503 responses that SyncStart and SyncFail return when
        /// the source is suspended.
        /// </summary>
        private const string SOURCE_UNDER_MAINTENANCE = "SOURCE_UNDER_MAINTENANCE";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Checked with array Contains, which compares strings exactly and case-sensitively, so
        /// "Application/XML" or a missing Content-Type gets a 415 from UploadSyncConfigFile.
        /// </summary>
        private static string[] SYNC_FILE_SUPPORTED_MEDIA_TYPES = new[] { "application/xml", "text/xml" };

        /// <summary>
        /// Two IApplicationErrorLogger parameters are kept apart. logErrorLogger serves
        /// client-reported errors and SyncProcess exceptions, while applicationErrorLogger serves
        /// PostLogs failures.
        /// </summary>
        public SourcesController(
            ISyncLogEntryContext syncLogEntries,
            ISourceAuthoriserContext sourceAuthoriserContext,
            IETLSyncProcessingStrategySetting syncProcessingStrategySetting,
            IDeferredProcessingService deferredProcessingService,
            IOrderedProcessingPointer uploadSessionProcessingCoordinator,
            IApplicationErrorLogger logErrorLogger,
            IUserIdentifierProvider userIdentifierProvider,
            IAuthorisationRequestor authorisationRequestor,
            ISyncSessionSummaryProvider uploadSessionSummaryProvider,
            IItemSessionSummaryProvider itemProcessingTaskSummaryProvider,
            IUploadSessionsRepository uploadSessions,
            IApplicationErrorLogger applicationErrorLogger,
            IDbSet<EFItem> items,
            ISyncSqlConnectionCache syncSqlConnectionCache)
        {
            SyncLogEntries = syncLogEntries;
            SourceAuthoriserContext = sourceAuthoriserContext;
            LogErrorLogger = logErrorLogger;
            UserIdentifierProvider = userIdentifierProvider;
            AuthorisationRequestor = authorisationRequestor;
            UploadSessionSummaryProvider = uploadSessionSummaryProvider;
            ItemSessionSummaryProvider = itemProcessingTaskSummaryProvider;
            UploadSessions = uploadSessions;
            ApplicationErrorLogger = applicationErrorLogger;
            // The strategy setting is read on every run action. SyncProcessingStrategy.Default
            // means the work happens in-process through Sources.Sync_*, and any other value hands
            // it to DeferredProcessingService.
            SyncProcessingStrategySetting = syncProcessingStrategySetting;
            DeferredProcessingService = deferredProcessingService;
            UploadSessionProcessingCoordinator = uploadSessionProcessingCoordinator;
            Items = items;
            SyncSqlConnectionCache = syncSqlConnectionCache;
        }

        /// <summary>
        /// Supplies the SQL connection that GetViewsStatusForSource uses to check whether each view
        /// exists in the "sync" schema and can be selected.
        /// </summary>
        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

        /// <summary>
        /// Queried directly, rather than through AppContext, by GetViewsStatusForSource to list the
        /// view items of a source.
        /// </summary>
        private IDbSet<EFItem> Items { get; }

        private ISyncLogEntryContext SyncLogEntries { get; }

        private ISourceAuthoriserContext SourceAuthoriserContext { get; }

        private IApplicationErrorLogger LogErrorLogger { get; }

        private IUserIdentifierProvider UserIdentifierProvider { get; }

        private IAuthorisationRequestor AuthorisationRequestor { get; }

        private ISyncSessionSummaryProvider UploadSessionSummaryProvider { get; }

        private IItemSessionSummaryProvider ItemSessionSummaryProvider { get; }

        private IUploadSessionsRepository UploadSessions { get; }

        private IETLSyncProcessingStrategySetting SyncProcessingStrategySetting { get; }

        private IDeferredProcessingService DeferredProcessingService { get; }

        private IOrderedProcessingPointer UploadSessionProcessingCoordinator { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        /// <summary>
        /// Static, so it can be called with an explicit AppContext. The instance overload at the
        /// bottom of the class passes the controller's own context.
        /// </summary>
        public static ApiSource ContextToApi(AppContext appContext, SourceDto source, ApiSourceRequest sourceRequest = null)
        {
            var apiSource = new ApiSource();
            // Copies the DTO's matching properties onto the API model. Everything below only adds
            // optional fields.
            source.CopyProperties(apiSource);

            // With no request object, only the copied properties are returned. Each optional field
            // costs its own lookup and is filled only when its Include flag is set.
            if (sourceRequest != null)
            {
                // Fetched once whenever a request is given and shared by the ClientHostname and
                // ClientVersion flags. Null-conditionals leave both fields null when the source
                // has no log.
                EFSourceLog log = appContext.Master.Sources.GetLatestLogBySourceID(source.ID);

                if (sourceRequest.IncludeClientHostname) { apiSource.ClientHostname = log?.ClientHostname; }
                
                if (sourceRequest.IncludeIsAPersonalSource)
                {
                    apiSource.IsAPersonalSource = source.IsAPersonalSource();
                }

                if (sourceRequest.IncludeIsCurrentUsersPersonalSource)
                {
                    // Builds the personal source name for the user in the current context and
                    // compares it by exact name, so only the caller's own personal source gets
                    // true.
                    var currentUsersPersonalSourceName = appContext.Master.Sources.GetPersonalUserUploadSourceName(UserId.From(appContext.Master.User.ID));
                    apiSource.IsCurrentUsersPersonalSource = source.Name == currentUsersPersonalSourceName;
                }

                if (sourceRequest.IncludeClientVersion) { apiSource.ClientVersion = log?.ClientVersion; }

                if (sourceRequest.IncludeLastSuccessfulSync) { apiSource.LastSuccessfulSync = appContext.Master.Sources.GetLastSuccessfulSyncDate(source.ID); }

                if (sourceRequest.IncludeLastSuccessfulSyncDuration)
                {
                    // The duration is converted to milliseconds, so 1.5 seconds becomes 1500. The
                    // field stays null when there is no last successful sync duration.
                    apiSource.LastSuccessfulSyncDuration = appContext.Master.Sources.GetLastSuccessfulSyncDuration(source.ID)?.TotalMilliseconds;
                }

                if (sourceRequest.IncludeSolutionNames)
                {
                    // Solution names are sorted alphabetically so their order is stable across
                    // calls.
                    apiSource.LinkedSolutionNames = appContext.Master.Solutions.GetAllForSource(source.ID).Select(s => s.Name).OrderBy(n => n);
                }

                // The item query runs only when at least one of the three item flags is set, and
                // its result is shared between them.
                if (sourceRequest.IncludeItems || sourceRequest.IncludeItemsCount || sourceRequest.IncludeHasViews)
                {
                    var items = appContext.Master.Items.GetAllForSource(source.ID);
                    if (sourceRequest.IncludeItems)
                    {
                        apiSource.Items = items;
                    }

                    if (sourceRequest.IncludeItemsCount)
                    {
                        apiSource.SyncItemsCount = items.Count();
                    }

                    if (sourceRequest.IncludeHasViews)
                    {
                        apiSource.HasViews = items.Any(s => s.IsView);
                    }
                }

                if (sourceRequest.IncludeOwners)
                {
                    apiSource.Owners = appContext.Master.Users.GetSourceOwners(source.ID).Select(OwnerConverters.FromContextUser);
                }

                if (sourceRequest.IncludeSyncScriptCounts)
                {
                    // Groups scripts by IsEnabled. Indexing a lookup with a missing key yields an
                    // empty sequence, so a source with no disabled scripts counts 0 for false.
                    var scriptGroups = appContext.Master.SyncScripts.GetAllForSource(source.ID).ToLookup(script => script.IsEnabled);
                    apiSource.SyncScriptEnabledCount = scriptGroups[true].Count();
                    // Total is disabled plus enabled. For example, 3 enabled and 2 disabled
                    // scripts give SyncScriptEnabledCount 3 and SyncScriptTotalCount 5.
                    apiSource.SyncScriptTotalCount = scriptGroups[false].Count() + apiSource.SyncScriptEnabledCount;
                }
            }

            return apiSource;
        }

        [HttpDelete, Route("{sourceID:int}")]
        public void Delete(int sourceID)
        {
            // Authorisation and the script check run first, and either one throws before anything
            // is deleted.
            ValidateCanDelete(sourceID);
            AppContext.Master.Sources.Delete(sourceID);
        }

        [HttpDelete, Route("")]
        public void DeleteMultiple([FromUri]IEnumerable<int> ids)
        {
            // Every id is checked before any deletion. One failing id throws out of the loop, so
            // the bulk Delete below is never reached for the whole batch.
            foreach (var id in ids)
            {
                ValidateCanDelete(id);
            }

            AppContext.Master.Sources.Delete(ids.ToList());
        }

        private void ValidateCanDelete(int sourceID)
        {
            // Refusal throws here, so the script check below runs only for sources the caller may
            // delete.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseDelete(sourceID);

            var scripts = AppContext.Master.SyncScripts.GetAllForSource(sourceID);
            // A source that still has any sync scripts, enabled or not, cannot be deleted.
            if (scripts.Any())
            {
                var sourceName = AppContext.Master.Sources.GetByID(sourceID).Name;

                // The message is a key followed by colon-separated parameters, here the source
                // name. It goes into a NotValidException report keyed by the source ID.
                var msg = new List<Message>(new[]
                {
                    new Message($"CANNOT_DELETE_SOURCE_WITH_SCRIPTS:Source:{sourceName}"),
                });
                throw new NotValidException(new Report("Source", sourceID.ToString(), msg));
            }
        }

        [HttpGet, Route("")]
        public ApiSource GetByName(string name)
        {
            // The source is looked up by name first because the read check needs its ID.
            var source = AppContext.Master.Sources.GetByName(name);

            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(source.ID);

            return ContextToApi(source);
        }

        [HttpGet, Route("{sourceID}/logs")]
        public IEnumerable<LogEntryDto> GetLogs(int sourceID, [FromUri]PageRequest request, [FromUri]string severity)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);

            // Filters below run on this sequence, and paging is applied only at the end, after the
            // total has been counted.
            var logEntries = SyncLogEntries.GetAllForSource(sourceID);

            // The literal "Error|Warning" is a special value that keeps entries whose severity
            // contains either word, ignoring case.
            if (severity == "Error|Warning")
            {
                logEntries = logEntries.Where(l => l.Severity.ToUpperInvariant().Contains("ERROR") || l.Severity.ToUpperInvariant().Contains("WARNING"));
            }
            else if (!string.IsNullOrEmpty(severity))
            {
                // Any other non-empty value is a case-insensitive substring match, so "warn" keeps
                // entries with severity "WARNING". A null or empty value keeps everything.
                logEntries = logEntries.Where(l => l.Severity.ToUpperInvariant().Contains(severity.ToUpperInvariant()));
            }

            // The header carries the filtered total before paging, so clients can compute page
            // counts.
            AddEnumerableHeaders(logEntries.Count());
            return logEntries.AsQueryable().ApplyPageRequest(request);
        }

        [HttpGet, Route(""), ApiExplorerSettings(IgnoreApi = true)]
        public IEnumerable<ApiSource> GetMany([FromUri]ApiSourceRequest sourceRequest)
        {
            // Reading the full list needs the read-all-items permission, unlike the per-source
            // read checks elsewhere.
            SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseReadAllItems();

            // A missing query string binds to null, so it is replaced with a default request.
            sourceRequest = sourceRequest ?? new ApiSourceRequest();
            return ProcessRequestForMany(sourceRequest, request => AppContext.Master.Sources.GetAll(request));
        }

        [HttpGet, Route("userUploadSources")]
        public IEnumerable<ApiSource> GetMany([FromUri]bool excludePersonal)
        {
            // The current user's personal source name is computed up front, so it can be matched
            // against the filtered list below.
            var personalSourceName = AppContext.Master.Sources.GetPersonalUserUploadSourceName(UserId.From(UserIdentifierProvider.UserIdentifier.ID));

            // Loads every source, with items and the personal-source flag, sorted by Name, then
            // keeps only the ones the caller may write user uploads to. The lambda ignores its
            // request argument and passes an empty PageRequest.
            var userSources = ProcessRequestForMany(
                new ApiSourceRequest { SortColumn = "Name", IncludeItems = true, IncludeIsCurrentUsersPersonalSource = true },
                _ => AppContext.Master.Sources.GetAll(new PageRequest()))
                .Where(source =>
                {
                    try
                    {
                        // The authoriser signals refusal by throwing, so it is turned into a
                        // boolean filter here. Any exception other than NotAuthorisedException
                        // still propagates.
                        SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithUserSource(source.ID);
                        return true;
                    }
                    catch (NotAuthorisedException)
                    {
                        return false;
                    }
                })
                .ToList();

            // If we're aren't excluding the personal source, we need to now 
            // add it back in since it wouldn't have passed the authorisation
            // check (since the source will not be the one for the current user).
            // If it already exists, it will be returned in the filtered list
            // and we don't need to create it manually.
            if (!excludePersonal)
            {
                // Before the user has uploaded anything, their personal source may not exist yet.
                // In that case a placeholder is appended.
                if (userSources.All(s => s.Name != personalSourceName))
                {
                    // The placeholder has ID 0 and no items, and it uses the username as its
                    // display name. It marks a source that has not been created yet.
                    return userSources.AppendSingle(new ApiSource
                    {
                        Name = personalSourceName,
                        DisplayName = UserIdentifierProvider.UserIdentifier.Username,
                        Items = Enumerable.Empty<ItemDto>(),
                        ID = 0,
                        IsCurrentUsersPersonalSource = true
                    });
                }

                // Otherwise it already exists and we don't need to do anything, so just return userSources.
                return userSources;
            }

            // Return userSources that filter out the personal source, if it exists in the API collection.
            return userSources.Where(s => s.Name != personalSourceName);
        }

        [HttpGet, Route("~/api/users/{userID}/sources")]
        public IEnumerable<ApiSource> GetManyForUser(GlobalIdentifier userID, [FromUri]ApiSourceRequest sourceRequest)
        {
            // The global identifier is resolved to a user ID before anything else, so an unknown
            // user fails before the read check.
            var resolvedUserId = LookupUserId(userID);
            var isAuthenticatedToReadSources = true;
            // A failed read-all check does not reject the request. It only sets the flag passed to
            // GetAllForUser, which decides what that user's listing may include.
            try
            {
                SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseRead();
            }
            catch (NotAuthorisedException)
            {
                isAuthenticatedToReadSources = false;
            }

            sourceRequest = sourceRequest ?? new ApiSourceRequest();
            return ProcessRequestForMany(sourceRequest, request => AppContext.Master.Sources.GetAllForUser(resolvedUserId, request, isAuthenticatedToReadSources));
        }

        [HttpGet, Route("{sourceID:int}")]
        public ApiSource GetSourceByID(int sourceID, [FromUri]ApiSourceRequest sourceRequest)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);

            var source = AppContext.Master.Sources.GetByID(sourceID);
            return ContextToApi(source, sourceRequest);
        }

        [HttpGet, Route("~/api/legacy/databases/{databaseID}/sources")]
        public IEnumerable<ApiSource> GetSourcesForDatabase(int databaseID, [FromUri]ApiSourceRequest sourceRequest)
        {
            SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseRead();

            // All sources used by the database design are converted, and only then paged in
            // memory. This endpoint sets no total-count header.
            return AppContext.Master.Sources.GetAllUsedByDatabaseDesign(databaseID)
                .Select(s => ContextToApi(s, sourceRequest))
                .AsQueryable()
                .ApplyPageRequest(sourceRequest)
                .ToList();
        }

        [HttpGet, Route("{sourceID}/items")]
        public IEnumerable<ItemDto> GetItemsForSource(int sourceID, [FromUri]ItemsController.ApiItemRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);

            // This uses the same split as ProcessRequestForMany. A sort column declared directly
            // on ApiItem cannot be sorted by the data layer, so paging and sorting move into
            // memory.
            var isAdvancedSortEnabled = typeof(ApiItem).HasNonInheritedProperty(request.SortColumn, StringComparison.InvariantCultureIgnoreCase);

            // In advanced-sort mode, a default request fetches results without the caller's paging
            // or sort. The search text is always passed through.
            var response = AppContext.Master.Items.GetAllForSource(sourceID, isAdvancedSortEnabled ? new ItemsController.ApiItemRequest() : request, request.Search);
            AddEnumerableHeaders(response.TotalCount);

            // Each item is converted using the caller's request, so the request's options shape
            // the ApiItem.
            var apiItems = response.Results.Select(item => ApiItem.FromContextModel(AppContext, item, request));
            // Split components are dropped unless asked for. This filter runs after the
            // total-count header is set.
            if (!request.IncludeSplitComponents)
            {
                apiItems = apiItems.Where(model => !model.IsSplitComponent);
            }

            // In advanced-sort mode, the caller's sort and page are applied here to the converted
            // items.
            if (isAdvancedSortEnabled)
            {
                apiItems = apiItems.AsQueryable().ApplyPageRequest(request);
            }

            return apiItems;
        }

        [HttpGet, Route("{sourceID}/views-status")]
        public IEnumerable<ItemDto> GetViewsStatusForSource(int sourceID)
        {
            // This is an iterator method. The read check and everything below run only when the
            // result is first enumerated, not when the action is called.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);

            // The same wrapped connection is used for the existence and selectability checks of
            // every view.
            var sqlConnection = SyncSqlConnectionCache.WrappedSqlConnection;

            // Only items whose Type is exactly "View" and that belong to this source are checked.
            foreach (var view in Items.Where(item => item.Type == "View" && item.SourceID == sourceID))
            {
                // A view that exists and can be selected is "Available", one that exists but
                // cannot be selected is "Broken", and one not found in the "sync" schema is
                // "Missing".
                var status = sqlConnection.DoesViewExist(view.ObjectName, "sync")
                    ? (sqlConnection.IsSelectable("sync", view.ObjectName) ? "Available" : "Broken")
                    : "Missing";

                yield return new ItemDto
                {
                    ID = view.ID,
                    Name = view.Name,
                    Status = status,
                    SourceID = sourceID,
                    Type = "View"
                };
            }
        }

        [HttpGet, Route("{sourceID}/sync-session-summaries")]
        public IEnumerable<JsSyncSessionSummary> GetSyncSessionSummaries(int sourceID, [FromUri]PageRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);

            // The summaries are counted for the header, then paged, and then converted.
            var sessions = UploadSessionSummaryProvider.GetSummaries(sourceID);

            AddEnumerableHeaders(sessions.Count());
            // AsEnumerable switches to LINQ to Objects, so the JsSyncSessionSummary constructor
            // runs in memory on the paged results only.
            return sessions.ApplyPageRequest(request).AsEnumerable().Select(syncSessionSummary => new JsSyncSessionSummary(syncSessionSummary));
        }

        [HttpGet, Route("upload-sessions/{uploadSessionGuid}/item-session-summaries")]
        public IEnumerable<JsItemSessionSummary> GetItemSessionSummaries(Guid uploadSessionGuid, [FromUri]PageRequest request)
        {
            // The session is resolved first because its SourceID drives the read check. An unknown
            // GUID fails as not found before any authorisation.
            var uploadSession = UploadSessions.FindByGuidOrThrowNotFound(uploadSessionGuid);

            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(uploadSession.SourceID);
            // Summaries are fetched by the session's numeric ID, not its GUID.
            var summaries = ItemSessionSummaryProvider.GetSummaries(uploadSession.ID);

            AddEnumerableHeaders(summaries.Count());
            return summaries.ApplyPageRequest(request).AsEnumerable().Select(itemSessionSummary => new JsItemSessionSummary(itemSessionSummary));
        }

        [HttpGet, Route("{sourceID}/used-items")]
        public IEnumerable<ItemDto> GetItemsForSourceThatAreUsed(int sourceID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseRead(sourceID);
            return AppContext.Master.Items.GetAllForSourceThatAreUsed(sourceID);
        }

        [HttpPost, Route("{sourceID}/items")]
        public ItemDto PostItemToSource(int sourceID, ItemDto model)
        {
            // Creating a view needs the view-write permission, which takes no source ID. Other
            // items are authorised against this source.
            if (model.IsView)
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();
            }
            else
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            }

            // The route's source ID overrides any SourceID in the body.
            model.SourceID = sourceID;

            // Metadata whose Type contains "SyncClient", such as "SyncClient/3", is kept. Any
            // other type, such as "Script", is overwritten with "APIv2". Missing metadata is
            // created as "APIv2".
            if (model.ClientMetadata != null)
            {
                if (!model.ClientMetadata.Type.Contains("SyncClient"))
                {
                    model.ClientMetadata.Type = "APIv2";
                }
            }
            else
            {
                model.ClientMetadata = new ClientMetadataDto { Type = "APIv2" };
            }

            // The stored item is read back by the model's ID after creation, so the response
            // reflects what was saved.
            AppContext.Master.Items.Create(model);
            return AppContext.Master.Items.GetByID(model.ID);
        }

        [HttpPost, Route("")]
        public ApiSource Post(ApiUserDefinedSource model)
        {
            // A null Type skips this check. A non-null Type must be one of the known source types,
            // or a validation error naming that type is thrown.
            if (model.Type != null && !Constants.Sync.Constants.SourceTypes.SourceTypeArray.Contains(model.Type))
            {
                throw new NotValidException(nameof(ApiUserDefinedSource), nameof(ApiUserDefinedSource.Name), new List<Message>(new[]
                {
                    new Message(nameof(ApiUserDefinedSource.Type), string.Format(Language.ProvidedSourceTypeIsNotSupported, model.Type))
                }));
            }

            // InternalManaged is not "UserUpload", so it also falls into the else branch. It needs
            // both the internal-managed permission and the general create permission.
            if (model.Type == "InternalManaged")
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseInternalManagedSourceCreation();
            }

            // UserUpload sources need only the user-source creation permission. Every other type,
            // including null, needs AuthoriseCreate.
            if (model.Type == "UserUpload")
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUserSourceCreation();
            }
            else
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseCreate();
            }

            var source = new SourceDto
            {
                Name = model.Name,
                Type = model.Type,
                Notes = model.Notes
            };

            // Only Name, Type and Notes come from the request. The response is reloaded by name
            // below.
            AppContext.Master.Sources.Create(source);

            // The new source is found by the name just created, since only a DTO was passed to
            // Create.
            return ContextToApi(AppContext.Master.Sources.GetByName(model.Name));
        }

        [HttpPost, Route("{sourceID}/logs")]
        public void PostLogs(int sourceID, IEnumerable<LogEntryDto> entries)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUpdateSubResources(sourceID);

            // Declared outside the try and filled only after the entries have been saved.
            var logFileContent = string.Empty;
            try
            {
                // Each entry is stamped with the route's source ID before both the logger and the
                // store see it.
                foreach (var entry in entries)
                {
                    entry.SourceID = sourceID;
                }

                // The entries go to the sync-client logger first, then they are stored as log
                // entries. The same entries are then written into the text file below.
                new SyncClientLogger().WriteLogEntryList(entries);
                SyncLogEntries.CreateMany(entries);

                var fileWriter = new StringBuilder();
                foreach (var entry in entries)
                {
                    // Each line is the severity, three spaces, the time to ten-thousandths of a
                    // second, three spaces, then the detail.
                    fileWriter.AppendLine(entry.Severity + "   " + entry.Time.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "   " + entry.Detail);
                }

                logFileContent = fileWriter.ToString();

                // The flag is true only under the Default strategy and is passed to the S3 upload
                // of the log text.
                var isSyncRunning = SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Default;
                AppContext.Master.Sources.UploadSyncLogFileS3(sourceID, logFileContent, isSyncRunning);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above lands here. The exception is swallowed, so the
                // client still gets an empty success response.
                var request = HttpContext.Current.Request;
                // The body was already read by model binding, so the stream is rewound to log the
                // raw posted data with the error.
                request.InputStream.Seek(0, System.IO.SeekOrigin.Begin);
                using (var sr = new System.IO.StreamReader(request.InputStream))
                {
                    string postDataStr = sr.ReadToEnd();
                    ApplicationErrorLogger.LogError($"SourcesController.PostLogs{Environment.NewLine}{ex.GetMessage()}{Environment.NewLine}{postDataStr}");
                }

                // A single ERROR entry is stored, so the source's log shows that a batch was lost.
                // Entries saved before the failure remain.
                SyncLogEntries.Create(new LogEntryDto
                {
                    Detail = "Unable to save logs from client. See error log for more detail.",
                    Severity = "ERROR",
                    SourceID = sourceID,
                    Time = DateTime.UtcNow
                });
            }
        }

        [HttpPut, Route("{sourceID}")]
        public ApiSource Put(int sourceID, [FromBody]ApiSource model)
        {
            // Don't trust the model ID, the URL will be used
            model.ID = sourceID;
            // The lock state from the body is passed in, so the authoriser can decide whether the
            // caller may set it.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUpdate(model.ID, model.IsLocked);
            AppContext.Master.Sources.Update(model);

            // Re-read after the update, so the response shows the stored state.
            return ContextToApi(AppContext.Master.Sources.GetByID(sourceID));
        }

        [HttpPut, Route("{sourceID}/owners")]
        public void PutOwners(int sourceID, [FromBody]List<GlobalIdentifier> ownerIDs)
        {
            // A null owner list becomes an empty set. The authoriser sees plain integer IDs.
            var userIds = LookupUserIds(ownerIDs)?.ToList() ?? Enumerable.Empty<UserId>();
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseSetOwners(sourceID, userIds.Select(userId => userId.Value));

            // Check that the intended owners are valid before ever trying to set them.
            var source = AppContext.Master.Sources.GetEntityByID(sourceID);
            // All rule violations are collected and thrown together as one report before any
            // owners are changed.
            var sourceName = source.Name;
            var messages = new List<Message>();
            if (source.IsTheSharedUserUploadSource)
            {
                messages.Add(new Message("Name", Language.TheSharedUserUploadsCannotBeGivenOwners));
            }

            // A personal source name ends in the owner's user ID. For "User_42", the text after
            // the last underscore is "42", and user 42 must stay among the owners. That suffix
            // must parse as an integer, or int.Parse throws.
            if (sourceName.StartsWith("User_"))
            {
                var originalOwnerID = UserId.From(int.Parse(sourceName.Split('_').Last()));
                if (!userIds.Contains(originalOwnerID))
                {
                    messages.Add(new Message($"{nameof(ownerIDs)}", Language.APersonalSourceMustRetainItsOriginalOwner));
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("entity", source.ID.ToString(), messages));
            }

            // The current lock state is read fresh and passed along with the new owners.
            var isSourceLocked = AppContext.Master.Sources.GetByID(sourceID).IsLocked;
            AppContext.Master.Sources.SetOwnersForSource(sourceID, userIds, isSourceLocked);
        }

        [HttpPost, Route("{sourceID}/cancel")]
        public void SyncCancel(int sourceID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteToStandardSource(sourceID);
            var failMessage = "Sync canceled by User.";

            // Under a deferred strategy, the deferred service is cancelled first. Sync_Cancel then
            // runs in every case.
            if (SyncProcessingStrategySetting.TypedValue != SyncProcessingStrategy.Default)
            {
                DeferredProcessingService.CancelSource(sourceID, failMessage);
            }

            AppContext.Master.Sources.Sync_Cancel(sourceID, failMessage);
        }

        [HttpPost, Route("{sourceID}/end")]
        public void SyncEnd(int sourceID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteToStandardSource(sourceID);
            Logger.Info("Sync end: /api/sources/{source.id}/end", sourceID);
            // SyncEnd only has an effect under the Default strategy. Otherwise it just logs.
            if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Default)
            {
                AppContext.Master.Sources.Sync_End(sourceID);
            }
        }

        [HttpPost, Route("{sourceID}/fail")]
        public IHttpActionResult SyncFail(int sourceID, SourceFailRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteToStandardSource(sourceID);

            HttpResponseMessage response;
            // For a suspended source nothing is failed. The client gets 503 with the maintenance
            // reason phrase, and its message is only logged.
            if (AppContext.Master.Sources.GetByID(sourceID).IsSuspended)
            {
                Logger.Warn("Source fail was called but source {source.id} is under maintenance. Message from client was {clientMessage}.", sourceID, request.Message);
                response = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    ReasonPhrase = SOURCE_UNDER_MAINTENANCE
                };
            }
            else
            {
                // The failure is recorded in-process under Default and handed to the deferred
                // service otherwise. Both paths answer 204.
                if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Default)
                {
                    AppContext.Master.Sources.Sync_Fail(sourceID, request);
                }
                else
                {
                    DeferredProcessingService.FailSource(sourceID, request.Message);
                }

                response = new HttpResponseMessage(HttpStatusCode.NoContent);
            }

            return ResponseMessage(response);
        }

        [HttpPost, Route("{sourceID}/non-session-client-error")]
        public void LogNonSessionClientError(int sourceID, NonSessionClientError request)
        {
            // A null body or a blank message is rejected with 400 before authorisation runs.
            if (string.IsNullOrWhiteSpace(request?.Message))
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // Logging a client error needs the same permission as posting logs.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUpdateSubResources(sourceID);

            LogErrorLogger.LogError(string.Format("The following error was sent by the client for Source {0}.\n{1}", sourceID, request.Message));
        }

        [HttpPost, Route("{sourceID}/process")]
        public async Task SyncProcess(int sourceID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteToStandardSource(sourceID);

            // Username and subdomain are captured here, so the background task tags its trace with
            // this request's values.
            var taskUsername = AppContext.Username;
            var taskSubdomain = AppContext.Subdomain;

            if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Default)
            {
                // Under Default, processing runs through RunActionInTask and is not awaited here.
                // The lambda's AppContext parameter shadows the controller property, so the body
                // uses the context it is given.
                AppContext.RunActionInTask((AppContext AppContext) =>
                {
                    // The activity may be null when nothing listens to the ActivitySource, which
                    // is why every use is null-conditional.
                    using var activity = Tracing.ActivitySource.StartActivity(ActivityKind.Server)?
                                                  .SetTag("user.name", taskUsername)?
                                                  .SetTag("user.subdomain", taskSubdomain);

                    try
                    {
                        AppContext.Master.Sources.Sync_Process(sourceID);
                    }
                    catch (Exception ex)
                    {
                        // The trace is marked as an error and records the exception before the
                        // other handling runs.
                        activity?.SetStatus(ActivityStatusCode.Error, ex.Message).RecordException(ex);

                        LogErrorLogger.LogException(ex);
                        // A processing exception fails the sync with a "Server side error: "
                        // message, so the run does not stay open. The exception is then logged
                        // through NLog.
                        AppContext.Master.Sources.Sync_Fail(sourceID, "Server side error: " + ex.GetMessage());
                        Logger.Error(ex, "Error in SyncProcess");
                    }
                });
            }
            else
            {
                // Under a deferred strategy, completing the upload session is awaited before the
                // request returns.
                await DeferredProcessingService.CompleteSourceUploadSession(sourceID);
            }
        }

        [HttpPost, Route("{sourceID}/start")]
        public IHttpActionResult SyncStart(int sourceID, SourceStartRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(sourceID);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteToStandardSource(sourceID);

            var source = AppContext.Master.Sources.GetByID(sourceID);
            Logger.Info("Starting sync for {sourceID} from {SyncClientName} running from {SyncClientHost} using version {SyncClientVersion}", sourceID, request.ClientName, request.ClientHostname, request.ClientVersion);
            HttpResponseMessage response;
            // For a suspended source nothing is started. The client gets 503 with the maintenance
            // reason phrase.
            if (source.IsSuspended)
            {
                Logger.Warn("Source start was called but source {sourceID} is under maintenance.", sourceID);
                response = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
                {
                    ReasonPhrase = SOURCE_UNDER_MAINTENANCE
                };
            }
            else
            {
                // Default starts the sync in-process, marked as not a user upload. The deferred
                // path also receives the current user's ID.
                if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Default)
                {
                    AppContext.Master.Sources.Sync_Start(sourceID, request, isUserUpload: false);
                }
                else
                {
                    DeferredProcessingService.StartSource(sourceID, UserIdentifierProvider.UserIdentifier.ID, request);
                }

                response = new HttpResponseMessage(HttpStatusCode.NoContent);
            }

            return ResponseMessage(response);
        }

        [HttpPatch, Route("{sourceID}")]
        public IHttpActionResult PatchSource(int sourceID, Delta<SourceDto> delta)
        {
            // Only super users may patch. Everyone else gets NotAuthorisedException, and the
            // source authorisers are not consulted.
            if (!AuthorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("Endpoint is internal only.");
            }

            var dto = AppContext.Master.Sources.GetByID(sourceID);
            
            // The OData Delta copies only the properties present in the request body onto the
            // loaded DTO. The others keep their stored values.
            delta.Patch(dto);
            
            AppContext.Master.Sources.Update(dto);

            // Answers 200 with no body.
            return Ok();
        }

        [HttpPost, Route("{sourceID}/syncFile")]
        public async Task<IHttpActionResult> UploadSyncConfigFile(int sourceID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUpdateSubResources(sourceID);

            // Only the two XML media types are accepted. Anything else, including a missing
            // Content-Type, gets 415.
            if (SYNC_FILE_SUPPORTED_MEDIA_TYPES.Contains(Request.Content.Headers.ContentType?.MediaType))
            {
                // The file name comes from Content-Disposition and may be null.
                var filename = Request.Content.Headers.ContentDisposition?.FileName;
                AppContext.Master.Sources.UploadSyncConfigFile(sourceID, filename, await Request.Content.ReadAsStreamAsync());
                return Ok();
            }
            return StatusCode(HttpStatusCode.UnsupportedMediaType);
        }

        [HttpGet, Route("syncFile/{syncConfigFileKey}")]
        public HttpResponseMessage RetrieveSyncConfigFile(string syncConfigFileKey)
        {
            SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseReadAllItems();

            var file = AppContext.Master.Sources.RetrieveSyncConfigFile(syncConfigFileKey);
            // Without a stored file name, the key plus ".sync" is used. Key "abc" downloads as
            // "abc.sync".
            var filename = string.IsNullOrEmpty(file.FileName) ? syncConfigFileKey + ".sync" : file.FileName;

            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(file.Content) };
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = filename };
            // The download is always labelled application/xml, whatever name it has.
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
            return response;
        }

        // Returns a plain text response.
        // NOTE: Hidden from endpoints because it doesn't return api json
        [HttpGet, HttpHead, Route("logs/syncLogFiles"), ApiExplorerSettings(IgnoreApi = true)]
        public HttpResponseMessage GetSyncLogFile([FromUri]string partialKey)
        {
            // HEAD is routed here too, so the same check and lookup run for HEAD requests.
            SourceAuthoriserContext.AllSourcesAuthoriser.AuthoriseReadAllItems();
            var syncLogFile = partialKey;
            var syncLogFileData = AppContext.Master.Sources.RetrieveSyncLogFile(syncLogFile);
            var response = new HttpResponseMessage();

            // A key with no stored log file gets an empty 404.
            if (syncLogFileData == null)
            {
                response.StatusCode = HttpStatusCode.NotFound;
                return response;
            }

            // Slashes in the key become dashes for the download name. Key "12/run1" downloads as
            // "12-run1.txt".
            var downloadLogFileName = syncLogFile.Replace('/', '-') ?? "";
            response.StatusCode = HttpStatusCode.OK;
            response.Content = new StreamContent(syncLogFileData.Content);
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = downloadLogFileName + ".txt" };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
            return response;
        }

        private ApiSource ContextToApi(SourceDto source, ApiSourceRequest sourceRequest = null)
        {
            // Convenience overload that binds the controller's own AppContext.
            return ContextToApi(AppContext, source, sourceRequest);
        }

        private IEnumerable<ApiSource> ProcessRequestForMany(ApiSourceRequest sourceRequest, Func<ApiSourceRequest, PageResponse<SourceDto>> pageResponseFunc)
        {
            // The check uses the sort column as received, before the rename below. A column
            // declared directly on ApiSource switches paging and sorting to memory.
            var isAdvancedSortEnabled = typeof(ApiSource).HasNonInheritedProperty(sourceRequest.SortColumn, StringComparison.InvariantCultureIgnoreCase);

            // Sorting by LinkedSolutionNames is turned into a sort on FirstLinkedSolutionName.
            if (string.Equals(sourceRequest.SortColumn, "LinkedSolutionNames", StringComparison.OrdinalIgnoreCase))
            {
                sourceRequest.SortColumn = "FirstLinkedSolutionName";
            }

            // In advanced-sort mode, the loader gets a default request, so the data layer applies
            // neither the caller's paging nor its sort.
            var response = pageResponseFunc(isAdvancedSortEnabled ? new ApiSourceRequest() : sourceRequest);
            // The total comes from the loader's response and is set before any in-memory paging.
            AddEnumerableHeaders(response.TotalCount);

            // Each source is converted with the caller's request, so its Include flags decide
            // which extra lookups run.
            var apiSources = response.Results.Select(s => ContextToApi(s, sourceRequest));
            if (isAdvancedSortEnabled)
            {
                apiSources = apiSources.AsQueryable().ApplyPageRequest(sourceRequest);
            }

            // Materialised here, so every ContextToApi lookup runs before the action returns.
            return apiSources.ToList();
        }
    }
}
