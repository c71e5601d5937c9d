/*
 * Exposes HTTP endpoints under api/items for managing data items and driving their sync lifecycle:
 * creating, reading, updating, patching and deleting items, uploading or replacing data parts,
 * storing columns and column mappings, posting real-time records, and starting, queueing,
 * processing, ending or failing a sync. Most actions first ask the single-source authoriser
 * whether the caller may act on the item, its source or views, and only then delegate to
 * AppContext.Master.Items or Sources. Sync end, fail and process branch on the configured
 * processing strategy: coordinated work runs in place, and other work goes to the deferred
 * processing service. Uploads land in per-user temp directories that finally blocks remove, or
 * stream straight through when storage is S3.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;
using NLog;
using Dorlavex.ETL.FormDataUpload;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Endpoints;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Server.Item.Columns;
using Shared.CQS;
using Shared.ContextHelpers;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Logging.Instrumentation;
using Shared.Logging.Logger;
using Dorlavex.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/items")]
    public class ItemsController : BaseApiController
    {
        /// <summary>
        /// One logger shared by all instances; used for real-time and direct-upload errors and the
        /// direct-upload end message.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Dependencies are injected once and kept in get-only properties, so each request-scoped
        /// controller instance works against the same collaborators for its whole lifetime.
        /// </summary>
        public ItemsController(
            IDbSet<EFItem> items,
            IFeatureFlagRepository featureFlagRepository,
            ISystemSettingRepository systemSettingsRepository,
            IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider,
            IETLSyncProcessingStrategySetting syncProcessingStrategySetting,
            IDeferredProcessingService deferredProcessingService,
            ISourceAuthoriserContext sourceAuthoriserContext,
            ICommandHandler<UpdateColumnMappingsCommand> updateColumnMappingsCommandHandler,
            IAuthorisationRequestor authorisationRequestor
            )
        {
            Items = items;
            FeatureFlagRepository = featureFlagRepository;
            SystemSettingsRepository = systemSettingsRepository;
            InvalidValuesLogFileStreamWriterProvider = invalidValuesLogFileStreamWriterProvider;
            SyncProcessingStrategySetting = syncProcessingStrategySetting;
            DeferredProcessingService = deferredProcessingService;
            SourceAuthoriserContext = sourceAuthoriserContext;
            UpdateColumnMappingsCommandHandler = updateColumnMappingsCommandHandler;
            AuthorisationRequestor = authorisationRequestor;
        }

        /// <summary>
        /// Used to look up an item's view flag and source before delete or read authorisation; a
        /// missing ID is turned into a not-found error.
        /// </summary>
        private IDbSet<EFItem> Items { get; }
        /// <summary>
        /// Its TypedValue picks between the coordinated path, which runs work on
        /// AppContext.Master.Items, and the deferred-processing path for start, end, fail, process
        /// and S3 uploads.
        /// </summary>
        private IETLSyncProcessingStrategySetting SyncProcessingStrategySetting { get; }
        private IDeferredProcessingService DeferredProcessingService { get; }
        private ISourceAuthoriserContext SourceAuthoriserContext { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IInvalidValuesLogFileStreamWriterProvider InvalidValuesLogFileStreamWriterProvider { get; }
        private ICommandHandler<UpdateColumnMappingsCommand> UpdateColumnMappingsCommandHandler { get; }
        /// <summary>
        /// Expression-bodied, so each access builds a new processor bound to the current master
        /// context and the invalid-values log writer provider.
        /// </summary>
        private IDirectUploadProcessor DirectUploadProcessor => new DirectUploadProcessor(AppContext.Master, InvalidValuesLogFileStreamWriterProvider);
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        /// <summary>
        /// Paging request with opt-in flags for extra item details; split components are the only
        /// detail included by default.
        /// </summary>
        public class ApiItemRequest : PageRequest
        {
            public bool IncludeColumnCount { get; set; }
            public bool IncludeLastSuccessfulSync { get; set; }
            public bool IncludeLastSuccessfulSyncDuration { get; set; }
            public bool IncludeRowCount { get; set; }
            public bool IncludeSplitComponents { get; set; } = true;
            public bool IncludeSql { get; set; }
            public string Search { get; set; }
        }

        /// <summary>
        /// Views and plain items are authorised differently: a view needs write-on-views
        /// permission, a plain item needs permission on the source named in the body.
        /// </summary>
        [HttpPost, Route("")]
        public ItemDto CreateItem(ItemDto model)
        {
            if (model.IsView)
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();
            }
            else
            {
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(model.SourceID);
            }

            // Tags the client type. A type that contains "SyncClient" (case-sensitive) is kept,
            // any other becomes "APIv2", and a missing metadata object is created as "APIv2". For
            // example, "Excel" becomes "APIv2".
            if (model.ClientMetadata != null)
            {
                if (!model.ClientMetadata.Type.Contains("SyncClient"))
                    model.ClientMetadata.Type = "APIv2";
            }
            else
                model.ClientMetadata = new ClientMetadataDto { Type = "APIv2" };

            AppContext.Master.Items.Create(model);
            // Re-reads by the ID that Create assigned, so the response reflects stored values
            // rather than the posted model.
            return AppContext.Master.Items.GetByID(model.ID);
        }

        [Obsolete("This endpoint only exists for backwards compatibility with old sync clients.")]
        [HttpDelete, Route("{itemID}")]
        public void Delete(int itemID)
        {
            // no-op. This method existed in Sync Client v1 where a part of delete used to be a DELETE /items/<id>.
            // This also allows users with properly set up HTTP firewalls to block those requests if desired.
        }

        /// <summary>
        /// Authorises against the stored item, so the view flag and source come from the database,
        /// not from the caller.
        /// </summary>
        [HttpDelete, Route("internal/{itemID}")]
        public void DeleteInternal(int itemID)
        {
            ValidateDeleteRequest(itemID);
            AppContext.Master.Items.Delete(itemID, false);
        }

        /// <summary>
        /// Views need write permission on views; other items need permission on their own source.
        /// Throws before anything is deleted when the item is missing or not permitted.
        /// </summary>
        private void ValidateDeleteRequest(int itemID)
        {
            var item = Items.FindOrThrowNotFound(itemID);

            if (item.IsView)
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithViews();
            else
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(item.Source);
        }

        /// <summary>
        /// Same split as delete validation, but a view only needs read permission on views.
        /// </summary>
        private void ValidateReadRequest(int itemID)
        {
            var item = Items.FindOrThrowNotFound(itemID);

            if (item.IsView)
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseReadActionWithViews();
            else
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionWithItems(item.Source);
        }

        /// <summary>
        /// Every ID is validated before the bulk delete runs, so one missing or forbidden ID aborts
        /// the request with nothing deleted. An empty list passes validation and goes to Delete as
        /// it is.
        /// </summary>
        [HttpDelete, Route("")]
        public void Delete([FromUri] List<int> itemIDs)
        {
            foreach (var itemID in itemIDs)
                ValidateDeleteRequest(itemID);

            AppContext.Master.Items.Delete(itemIDs);
        }

        [HttpDelete, Route("{itemID}/parts/{partIndex}")]
        public void DeletePart(int itemID, int partIndex)
        {
            // Authorised by item ID only; the part index goes unchecked here and is passed
            // straight to DeletePart.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            AppContext.Master.Items.DeletePart(itemID, partIndex);
        }

        [HttpGet, LegacyExceptionFilter, Route("download")]
        public FileHttpResponseMessage Download([FromUri] List<int> ids)
        {
            // Only privileged users may download, whatever their per-source permissions.
            if (!AuthorisationRequestor.IsPrivilegedUser())
            {
                throw new NotAuthorisedException();
            }

            var tempFilesLocation = AppContext.GetTempFilesLocation();
            // Builds one zip of CSV data for the requested items in the temp files location; the
            // file name returned to the client is the zip's own file name.
            var file = AppContext.Master.Items.CreateZippedCSVFile(ids, tempFilesLocation);
            var filename = Path.GetFileName(file);
            var result = new FileHttpResponseMessage(file);
            result.StatusCode = HttpStatusCode.OK;
            // The response streams the zip from disk; the file is opened here and handed to the
            // response content.
            result.Content = new StreamContent(File.Open(file, FileMode.Open));
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = filename };
            return result;
        }

        [HttpGet, Route("")]
        public ItemDto GetBySourceNameAndItemName(string sourceName, string itemName)
        {
            // The item is looked up by names first, and authorisation is then checked against the
            // ID it resolves to.
            var item = AppContext.Master.Items.GetBySourceNameAndItemName(sourceName, itemName);
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(item.ID);
            return item;
        }

        [HttpGet, Route("{itemID}/columns")]
        public IEnumerable<ColumnDto> GetColumns(int itemID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            AppContext.Master.Items.GetByID(itemID);
            return AppContext.Master.Items.GetColumns(itemID);
        }

        [HttpGet, Route("{itemID}")]
        public ItemDto GetItem(int itemID)
        {

            // Read validation lets a caller with only read access to views fetch a view.
            ValidateReadRequest(itemID);

            return AppContext.Master.Items.GetByID(itemID);
        }

        [HttpGet, Route("{itemID}/parts")]
        public IEnumerable<ItemPartMetadata> GetParts(int itemID)
        {
            ValidateReadRequest(itemID);

            return AppContext.Master.Items.ListParts(itemID);
        }

        [HttpPatch, Route("{itemID}")]
        public ItemDto PatchItem(int itemID, Delta<ItemDto> delta)
        {
            // Authorises before loading. The delta holds only the properties the client sent, so
            // Patch overwrites just those on the loaded item.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            var item = AppContext.Master.Items.GetByID(itemID);
            delta.Patch(item);
            // The route ID always wins over any ID carried in the delta.
            item.ID = itemID; // just in case something changed this
            AppContext.Master.Items.Update(item);
            return AppContext.Master.Items.GetByID(itemID);
        }

        [HttpPut, Route("{itemID}/parts/{partIndex}")]
        public async Task<HttpResponseMessage> PatchPartAsync(int itemID, int partIndex)
        {
            // Part replacement is refused with 405 when the feature flag disables it or when
            // storage is S3, before the body is read or the caller authorised.
            if (FeatureFlagRepository.Feature_DisablePartPatching || SystemSettingsRepository.Sync_Storage_Provider == "S3")
                throw new HttpResponseException(HttpStatusCode.MethodNotAllowed);

            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpErrorException(HttpStatusCode.UnsupportedMediaType);
            }

            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Each request gets its own uploader over the current user's temp location; the
            // uploader's directory is removed in the finally block whether or not the update
            // succeeds.
            var tempPath = AppContext.GetTempFilesLocationForCurrentUser();
            MultiPartFormDataUploaderForFileSystem multiPart = null;
            try
            {
                multiPart = new MultiPartFormDataUploaderForFileSystem(tempPath);
                await multiPart.ProcessRequestAsync(Request);

                // Zipped uploads are expanded first, so the loop below sees the unzipped paths in
                // the uploader's list.
                new MultiPartFormDataUnzipper().UnzipFiles(multiPart.FilePaths);

                // Every uploaded path replaces the same part index, so with several files each
                // call overwrites the same part in turn.
                foreach (var path in multiPart.FilePaths)
                {
                    AppContext.Master.Items.UpdateFilePart(itemID, partIndex, path);
                }
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot mask the original exception or turn
                // a successful update into a failure.
                try
                {
                    multiPart?.CleanUpDirectory();
                }
                catch (Exception)
                {
                }
            }

            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [HttpPost, Route("{itemID}/columns")]
        public void PostColumns(int itemID, IEnumerable<ColumnDto> sessionColumns)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Columns go to the item's session part storage, not to the item record.
            AppContext.Master.ItemStorageFactory.CreateSessionPartStorage(itemID).StoreSessionColumns(sessionColumns);
        }

        [HttpPost, Route("{itemID}/column-mappings")]
        public void PostColumnMappings(int itemID, IEnumerable<ColumnMapping> columnMappings)
        {
            // Mapping updates use their own permission check rather than a per-item one; the route
            // ID only goes into the command.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUpdateColumnMappings();

            UpdateColumnMappingsCommandHandler.Handle(new UpdateColumnMappingsCommand(itemID, columnMappings));
        }

        [HttpPost, Route("{itemID}/records")]
        public RealTimeUpdateResult PostRealTimeUpdate(int itemID, ItemData itemData)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Any failure is logged with a real-time tag and then rethrown unchanged, so the
            // client still gets the original error.
            try
            {
                return AppContext.Master.Items.AddRealTimeRecords(itemID, itemData);
            }
            catch (Exception e)
            {
                Logger.Error(e, "[Real Time Error] Unexpected error occurred during real time data processing");
                throw;
            }
        }

        [HttpPost, Route("{itemID}/end")]
        public async Task SyncEnd(int itemID, ItemEndRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Coordinated strategy finishes the sync in place with the full request; otherwise
            // only the warning count is passed to the deferred service.
            if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Coordinated)
            {
                AppContext.Master.Items.Sync_End(itemID, request);
            }
            else
            {
                await DeferredProcessingService.EndItem(itemID, request.WarningCount);
            }
        }

        [HttpPost, Route("{itemID}/fail")]
        public void SyncFail(int itemID, ItemFailRequest request)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Coordinated strategy passes the whole request; the deferred path receives only the
            // message.
            if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Coordinated)
            {
                AppContext.Master.Items.Sync_Fail(itemID, request);
            }
            else
            {
                DeferredProcessingService.FailItem(itemID, request.Message);
            }
        }

        [HttpPost, Route("{itemID}/process")]
        public async Task SyncProcess(int itemID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Coordinated: the upload is marked ended synchronously, then Sync_Process runs in a
            // background task with its own context, so the HTTP call returns before processing
            // finishes. The work is wrapped in a server tracing activity named SyncProcess.
            if (SyncProcessingStrategySetting.TypedValue == SyncProcessingStrategy.Coordinated)
            {
                AppContext.Master.Items.Sync_OnPartFilesUploadEnd(itemID);
                AppContext.RunActionInTask(taskContext =>
                {
                    using (Tracing.ActivitySource.StartActivity(ActivityKind.Server, name: "SyncProcess"))
                    {
                        taskContext.Master.Items.Sync_Process(itemID);
                    }
                });
            }
            else
            {
                // Ensure that there is an active upload session for the item - if not, fail immediately
                DeferredProcessingService.ValidateItemUploadSessionExistsAndIsOpen(itemID);

                // Marked ended only after the session check, so an item without an open session
                // fails before any upload state changes.
                AppContext.Master.Items.Sync_OnPartFilesUploadEnd(itemID);

                await DeferredProcessingService.CompleteItemUploadSession(itemID);
            }
        }

        [HttpPost, Route("{itemID}/queue")]
        public void SyncQueue(int itemID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            AppContext.Master.Items.Sync_Queue(itemID);
        }

        [HttpPost, Route("queue")]
        public void SyncQueueMany([FromBody] int[] itemIDs)
        {
            // All IDs are authorised before any is queued, so one forbidden ID queues none.
            foreach (var itemID in itemIDs)
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            AppContext.Master.Items.Sync_Queue(itemIDs);
        }

        [HttpPost, Route("{itemID}/start")]
        public void SyncStart(int itemID)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);
            // Starts the sync tagged as coming from WebAPI with the current processing strategy;
            // the meaning of the boolean is defined by Sync_Start.
            AppContext.Master.Items.Sync_Start(itemID, "WebAPI", true, SyncProcessingStrategySetting.TypedValue);
        }

        [HttpPut, Route("{itemID}")]
        public ItemDto UpdateItem(int itemID, ItemDto model)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Views cannot be replaced through PUT; the check uses the stored item, not the posted
            // model.
            var item = AppContext.Master.Items.GetByID(itemID);
            if (item.IsView)
                throw new BadRequestException("Item to update is a view");

            // The route ID overrides whatever ID the body carried, so the update always targets
            // the authorised item.
            model.ID = itemID;
            AppContext.Master.Items.Update(model);
            return AppContext.Master.Items.GetByID(model.ID);
        }

        [HttpPost, Route("{itemID}/parts/{partIndex}")]
        public async Task<HttpResponseMessage> UploadPartAsync(int itemID, int partIndex)
        {
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseAnyActionForItem(itemID);

            // Storage provider picks the path: S3 streams one file straight through, and any other
            // provider buffers parts on disk.
            if (SystemSettingsRepository.Sync_Storage_Provider == "S3")
            {
                await ProcessUploadPartRequestForS3(itemID, partIndex, SyncProcessingStrategySetting.TypedValue);
            }
            else
            {
                await ProcessUploadPartRequestForFileSystem(itemID, partIndex);
            }

            return Request.CreateResponse(HttpStatusCode.OK);
        }

        private async Task ProcessUploadPartRequestForFileSystem(int itemID, int partIndex)
        {
            // Non-multipart bodies get 415 before anything is written to disk.
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpErrorException(HttpStatusCode.UnsupportedMediaType);
            }

            var tempPath = AppContext.GetTempFilesLocationForCurrentUser();
            MultiPartFormDataUploaderForFileSystem multiPart = null;
            try
            {
                multiPart = new MultiPartFormDataUploaderForFileSystem(tempPath);
                await multiPart.ProcessRequestAsync(Request);

                new MultiPartFormDataUnzipper().UnzipFiles(multiPart.FilePaths);

                // Unlike part patching, each file is captured as new data for the part index
                // rather than replacing it.
                foreach (string path in multiPart.FilePaths)
                {
                    AppContext.Master.Items.CaptureFilePart(itemID, partIndex, path);
                }
            }
            finally
            {
                try
                {
                    multiPart?.CleanUpDirectory();
                }
                catch (Exception)
                {
                }
            }
        }

        private async Task ProcessUploadPartRequestForS3(int itemID, int partIndex, SyncProcessingStrategy syncProcessingStrategy)
        {
            // Streams the body without temp files, so exactly one file is accepted; zero or
            // several files give a 400 before any storage call.
            var uploadResult = new MultiPartFormDataUploadResultForStreaming();
            await uploadResult.ProcessRequestAsync(Request);

            if (uploadResult.UploadedFiles.Count == 0)
            {
                throw new BadRequestException("Request did not contain any files.");
            }
            if (uploadResult.UploadedFiles.Count > 1)
            {
                throw new BadRequestException("Request contained more than one file, which is not supported.");
            }

            var formFile = uploadResult.UploadedFiles[0];
            // The file stream is disposed after UploadPart returns or throws.
            using (formFile.Stream)
            {
                AppContext.Master.Items.UploadPart(itemID, partIndex, formFile.Stream, formFile.FileType, syncProcessingStrategy);
            }
        }

        [HttpGet, Route("{itemId}/query-plan/estimated")]
        public IQueryPlan GenerateQueryPlan(int itemId)
        {
            // Requires read permission on views only; the item ID is not checked against a source
            // here.
            SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseReadActionWithViews();
            return AppContext.Master.Items.GetEstimatedQueryPlan(itemId);
        }

        [HttpPost, Route("userUpload")]
        public async Task<HttpResponseMessage> UserUploadAsync(int? sourceID = null)
        {
            // Non-multipart bodies get 400 here, unlike the 415 the part-upload endpoints use.
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpErrorException(HttpStatusCode.BadRequest);
            }

            // With a source ID the caller needs write permission on that user source; without one,
            // they need permission to create a personal user source.
            if (sourceID.HasValue)
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseWriteActionWithUserSource(sourceID.Value);
            else
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseUserSourceCreation();

            var tempPath = AppContext.GetTempFilesLocationForCurrentUser();
            MultiPartFormDataUploaderForFileSystem multiPart = null;
            IProcessUploadedFileResult result;
            try
            {
                multiPart = new MultiPartFormDataUploaderForFileSystem(tempPath);
                await multiPart.ProcessRequestAsync(Request);

                // if empty, throw error if call sync api directly suppose to be catch in Javascript.
                FileInfo uploadedFileInfo = new FileInfo(multiPart.UploadedFilePath);
                // Empty files fail before any sync session starts, so no Sync_Fail is recorded;
                // the outer finally still removes the temp directory.
                if (uploadedFileInfo.Length == 0)
                {
                    throw new Exception(LanguageResources.Language.TheSelectedFileIsEmpty);
                }

                var userID = UserId.From(AppContext.Master.User.ID);
                var formValues = multiPart.FormValues;
                // hasHeaderRow must be present and parse as a boolean, for example "true" or
                // "False"; otherwise parsing throws before the sync starts.
                var hasHeaderRow = bool.Parse(formValues["hasHeaderRow"]);
                var fileType = formValues["fileType"];
                // The item name falls back to the uploaded file name without its extension, so
                // "sales.csv" yields "sales".
                var dataItemName = formValues.ContainsKey("dataItemName") ?
                    formValues["dataItemName"] : Path.GetFileNameWithoutExtension(multiPart.OriginalFileName);

                var source = sourceID.HasValue
                   ? AppContext.Master.Sources.GetByID(sourceID.Value)
                   : GetOrCreateUserSource(userID);
                // The processor reads the file from the uploader's temp directory under its
                // original name.
                var filePath = Path.Combine(multiPart.TempDirectoryPath, multiPart.OriginalFileName);

                try
                {
                    var request = new SourceStartRequest
                    {
                        ClientHostname = Environment.MachineName,
                        ClientName = "Direct Upload",
                        ClientVersion = System.Reflection.Assembly.GetExecutingAssembly()?.GetName().Version.ToString(),
                    };

                    // Start sync session for the direct upload process
                    AppContext.Master.Sources.Sync_Start(source.ID, request, isUserUpload: true);

                    result = DirectUploadProcessor.ProcessUploadedFile(filePath, hasHeaderRow, fileType, dataItemName, source.ID);
                    AppContext.Master.Sources.Sync_Process(source.ID);
                    Logger.Info("Sync end: Direct upload end sync for source {source.id} '{source.name}'.", source.ID, source.DisplayName);
                    var successful = true;

                    // End sync session for the direct upload process
                    AppContext.Master.Sources.Sync_End(source.ID, successful);
                }
                catch (Exception ex)
                {
                    var syncFailMessage = ex.GetMessage();
                    // Records the failure on the source's sync before rethrowing, so the sync does
                    // not stay open and the client still sees the original error.
                    AppContext.Master.Sources.Sync_Fail(source.ID, syncFailMessage);
                    Logger.Error(ex);
                    throw;
                }
            }
            finally
            {
                try
                {
                    multiPart?.CleanUpDirectory();
                }
                catch (Exception)
                {
                }
            }

            // Status tells the client whether an existing item was replaced (200) or a new one
            // made (201); both return the processing result as JSON.
            if (result.ItemWasReplaced)
            {
                return Request.CreateResponse(
                HttpStatusCode.OK,
                result,
                JsonMediaTypeFormatter.DefaultMediaType);
            }

            return Request.CreateResponse(
                HttpStatusCode.Created,
                result,
                JsonMediaTypeFormatter.DefaultMediaType);
        }

        /// <summary>
        /// Finds the caller's personal upload source by its derived name, or creates it with type
        /// UserUpload. On creation it checks that the current user may set owners and makes that
        /// user the sole owner.
        /// </summary>
        private SourceDto GetOrCreateUserSource(UserId userID)
        {
            var name = AppContext.Master.Sources.GetPersonalUserUploadSourceName(userID);

            var source = AppContext.Master.Sources.TryGetByName(name);
            if (source == null)
            {
                source = new SourceDto { Name = name, Type = "UserUpload" };
                AppContext.Master.Sources.Create(source);
                // Runs after Create so the new source ID exists; if it throws, the created source
                // is left without owners set.
                SourceAuthoriserContext.SingleSourceAuthoriser.AuthoriseSetOwners(source.ID, new[] { AppContext.Master.User.ID });
                AppContext.Master.Sources.SetOwnersForSource(source.ID, new[] { userID }, false);
            }
            // Re-reads by name in both cases, so the caller gets the stored source rather than the
            // DTO built above.
            return AppContext.Master.Sources.GetByName(name);
        }
    }
}
