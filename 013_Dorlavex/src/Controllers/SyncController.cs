/*
 * Receives files that a sync client uploads for a named source, then loads them into SQL tables in
 * the sync database and makes the source available. A client session runs in this order:
 * StartSyncSession marks the source as syncing and prepares per-source folders. CheckFiles works
 * out which files must be re-sent, ZipFileUpload and EndUpload receive zips and diff patches and
 * rebuild the files in the Current folder, and EndSyncSession loads those files. EndSyncSession
 * does the database work on a background task with its own contexts, so the HTTP response returns
 * before the load finishes. The result of the load is recorded in the source status and in the
 * master sync log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Autofac;
using Ionic.Zip;
using Newtonsoft.Json;
using Dorlavex.App_Start;
using Dorlavex.Controllers;
using Dorlavex.Models;
using Dorlavex.Models.CRM;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using ExceptionExtensions = Shared.Extensions.ExceptionExtensions;
using DorlavexValidationException = Dorlavex.Models.Validators.ValidationException;
using System.Diagnostics;
using Dorlavex.Constants.Sync;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.SyncScript;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Sync.Server.ItemData;
using Shared.App.Session;
using Shared.Web.Extensions;
using Shared.Extensions;
using Shared.Hashing;
using Shared.Sql.Connection;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// Anonymous access is let through by MVC, but OnActionExecuting runs Authenticate before every
    /// action, so each request still needs basic-auth credentials for an administrator or
    /// IsDorlavex user.
    /// </summary>
    [AllowAnonymous]
    public class SyncController : BaseController
    {
        /// <summary>
        /// Sync context for the current request, set in Initialize. GetSource, CreateSource and
        /// StartSyncSession use it when they are given no other context.
        /// </summary>
        private DorlavexSync dorlavexSync;

        /// <summary>
        /// Both dependencies come from the container. The authoriser is used only when an existing
        /// source is written to in StartSyncSession.
        /// </summary>
        public SyncController(ICurrentSession currentSession, ISingleSourceAuthoriser singleSourceAuthoriser)
        {
            CurrentSession = currentSession;
            SingleSourceAuthoriser = singleSourceAuthoriser;
        }

        private ICurrentSession CurrentSession { get; }
        private ISingleSourceAuthoriser SingleSourceAuthoriser { get; }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            try
            {
                // Any exception from creating the per-request context is discarded here, and base
                // initialisation still runs.
                dorlavexSync = DorlavexSync.Instance(requestContext.HttpContext);
            }
            catch { }
            base.Initialize(requestContext);
        }

        /// <summary>
        /// Runs the base hook first, then checks credentials. An exception from Authenticate goes
        /// through OnException, which turns it into an error result.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext context)
        {
            base.OnActionExecuting(context);
            Authenticate(context.HttpContext.Request);
        }

        /// <summary>
        /// Every unhandled action error becomes a normal response. The error is logged, and a
        /// failure while logging is ignored. The error is turned into an ExceptionResult, the
        /// response is cleared and the status is set to 200. Sync clients must therefore read
        /// failure from the response body and not from the status code.
        /// </summary>
        protected override void OnException(ExceptionContext context)
        {
            try { LogException(context.Exception); } catch { }
            context.Result = ExceptionResult(context.Exception);
            context.Exception = null;
            context.ExceptionHandled = true;
            context.HttpContext.Response.Clear();
            context.HttpContext.Response.StatusCode = 200;
        }

        /// <summary>
        /// Empties a folder but keeps the folder itself. Files go first, then each subfolder is
        /// emptied recursively and removed.
        /// </summary>
        [NonAction]
        public static void DeleteDirectoryContents(DirectoryInfo directory)
        {
            foreach (var file in directory.GetFiles()) file.Delete();
            foreach (var subDirectory in directory.GetDirectories()) DeleteDirectoryContents(subDirectory);
            foreach (var subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }

        /// <summary>
        /// Groups split-prefixed items of a source into one SQL view per base name, then registers
        /// each view as a SplitView item on the source. The keys of the views dictionary are full
        /// view names (source + "_" + base name). Each value lists the member tables as source +
        /// "_" + item name.
        /// </summary>
        [NonAction]
        public static void ProcessSyncViews(SqlConnection sqlConnection, Source source, DataTransfer dataTransfer)
        {
            var views = new Dictionary<string, List<string>>();
            // Only items whose names start with one of the split prefixes take part, compared
            // without regard to case.
            foreach (var item in source.Items.Where(v => Dorlavex.Constants.Sync.Constants.SPLIT_ITEM_PREFIXES.Any(prefix => v.Name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))))
            {
                var itemSplitViewName = GetSplitViewName(item, source);
                // Names are merged without regard to case, and the first spelling met becomes the
                // dictionary key. For example, bases "Sales" and "SALES" both go into the
                // "Src_Sales" view if "Src_Sales" came first.
                var matchingCaseInsensitiveViewName = views.Keys.SingleOrDefault(k => k.ToLower() == itemSplitViewName.ToLower());
                if (matchingCaseInsensitiveViewName != null) itemSplitViewName = matchingCaseInsensitiveViewName;

                if (!views.Keys.Contains(itemSplitViewName)) views[itemSplitViewName] = new List<string>();
                views[itemSplitViewName].Add(source.Name + "_" + item.Name);
            }
            foreach (var view in views)
            {
                // Strips the "source_" part again. For source "Src" and key "Src_Sales", the
                // length is 3 + 1 = 4, and Substring(4) gives "Sales" as the item name.
                var sourceNamePrefixPlusUnderscoreLength = source.Name.Length + 1;
                var name = view.Key.Substring(sourceNamePrefixPlusUnderscoreLength);
                // A view name must not clash with a Sync View, meaning an item that has SQL.
                // Finding one stops the whole sync with an exception.
                if (DataItemNameIsInUseBySyncView(sqlConnection, source.ID, name))
                    throw new Exception("Unable to create split view " + name + " for " + source.Name + ". A Sync View with the same name is already defined.");

                try
                {
                    // The item is added to the source only after the view is created. A failure is
                    // wrapped with the view and source names, and it stops the remaining views.
                    dataTransfer.CreateSyncSplitView(view.Value.ToList(), view.Key);
                    source.Items.Add(new Item { Name = name, Type = "SplitView" });
                }
                catch (Exception ex)
                {
                    throw new Exception("Error processing split view " + name + " for " + source.Name + ".", ex);
                }
            }
        }

        /// <summary>
        /// For each item of the source, reloads every custom period type bound to that source and
        /// item name pair from the freshly loaded sync table.
        /// </summary>
        public static void UpdateCustomPeriods(string username, SqlConnectionStringBuilder syncSqlConnectionString, DorlavexMaster master, Source source)
        {
            foreach (var item in source.Items)
            {
                var typesForItem = master.CustomPeriodTypes.Where(x => x.SyncSourceName == source.Name && x.SyncItemName == item.Name);
                if (typesForItem.Any())
                {
                    foreach (var type in typesForItem.ToList())
                    {
                        var loader = new CustomPeriodLoader(master, type);
                        try
                        {
                            loader.LoadFromSyncItem(syncSqlConnectionString.ConnectionString, item);
                        }
                        catch (DorlavexValidationException e)
                        {
                            // A validation failure for one period type is only logged to the
                            // master error log, with its flattened validation messages. Loading
                            // goes on with the next type. Other exception types are not caught
                            // here and end the sync.
                            string message = $"Failed to load the Custom Period '{type.Name}' from [{source.Name} / {item.Name}] " + Environment.NewLine + string.Join(Environment.NewLine, e.Validator.GetSerializableValidationReport().ToFlatMessages());
                            master.LogError(username, Dorlavex.MultiLingual.LanguageResources.Language.Exception, message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares client file hashes with the files in the Current folder. It returns the names
        /// the client must upload again.
        /// </summary>
        [HttpPost]
        public JsonResult CheckFiles(string sourceName, string filesJson)
        {
            var currentPath = CurrentPath(sourceName);
            // filesJson maps a file name to its MD5 hash. Names are matched against server files
            // with the dictionary's default, case-sensitive comparer.
            Dictionary<string, string> clientFilesMd5s = JsonConvert.DeserializeObject<Dictionary<string, string>>(filesJson);
            var mismatchedMd5s = new List<string>();

            // The order matters: server files the client no longer has are removed first, then
            // files with differing hashes. Example: client {a.psv: H1, b.psv: H2}, server holds
            // a.psv with H1, b.psv with H3 and c.psv. The result is that c.psv is deleted, b.psv
            // is deleted and returned, and a.psv is kept.
            DeleteObseleteFiles(currentPath, clientFilesMd5s);
            DeleteMismatchedMD5Files(currentPath, clientFilesMd5s, mismatchedMd5s);

            return Json(new DataResult<List<string>>(mismatchedMd5s));
        }

        /// <summary>
        /// Starts the load of the uploaded files and returns success at once. When the Current
        /// folder holds no files, no background work starts and the source record is not touched.
        /// </summary>
        [HttpPost]
        public JsonResult EndSyncSession(string sourceName)
        {
            Logger.Info("Sync end: /Sync/EndSyncSession?sourceName={source.name}", sourceName);
            var currentPath = CurrentPath(sourceName);
            var itemsProcessed = new List<string>();
            // Only the top level of the Current folder is looked at. Subfolders do not count as
            // files.
            var currentPathFiles = Directory.EnumerateFiles(currentPath);
            Stopwatch syncDBBuildDuration;
            if (currentPathFiles.Any())
            {
                syncDBBuildDuration = new Stopwatch();
                syncDBBuildDuration.Start();
                // Connection strings, username and subdomain are read here on the request thread,
                // and the task captures them as plain values. The task then opens its own contexts
                // from those values.
                var syncEntityConnectionString = dorlavexSync.GetEntityConnectionString();
                var syncSqlConnectionString = DorlavexSync.SqlConnectionString();
                var masterEntityConnectionString = DorlavexMaster.GetEntityConnectionString();
                var masterSqlConnection = DorlavexMaster.SqlConnection();

                DorlavexMaster.SqlConnectionString();
                DorlavexCRM.SqlConnectionString();

                var username = CurrentSession.Username;
                var subdomain = CurrentSession.Subdomain;

                // Fire-and-forget task. Exceptions never reach the client: they are caught inside
                // and recorded through the source status and the sync log.
                new Task(() =>
                {
                    try
                    {
                        // Three contexts are created for the task. The SQL connection uses the
                        // provider string from the sync entity connection, so raw SQL and Entity
                        // Framework both target the same database.
                        using (var dorlavexSync = new DorlavexSync(syncEntityConnectionString.ToString()))
                        using (var syncSqlConnection = new SqlConnection(syncEntityConnectionString.ProviderConnectionString))
                        using (var dorlavexMaster = new DorlavexMaster(masterEntityConnectionString.ToString()))
                        {
                            dorlavexMaster.User = dorlavexMaster.Users.SingleOrDefault(u => u.Username == username);
                            syncSqlConnection.Open();

                            var syncDirectory = new DirectoryInfo(currentPath);
                            var syncDirectoryFiles = syncDirectory.GetFiles();

                            var emailSummary = "";
                            var error = false;
                            List<int> itemIDsForWhichToUpdateLooksSLikeBudgetFlag;

                            // Uses the task's own context, so a source that does not exist yet is
                            // added to that context and saved by the SaveChanges call further
                            // down.
                            var source = GetSource(sourceName, dorlavexSync) ?? CreateSource(sourceName, dorlavexSync);
                            // Tables whose uploaded file is empty are truncated. The table must
                            // already exist, otherwise the sync fails.
                            ProcessEmptyFiles(syncDirectoryFiles, source, syncSqlConnection);
                            // Registers an item for each ".0" file and fills itemsProcessed.
                            // Tables for non-empty files are dropped here so they can be rebuilt
                            // from the new data.
                            ProcessItemsAndTrucateSqlTables(itemsProcessed, syncSqlConnection, syncDirectoryFiles, source);

                            var dataTransfer = new DataTransfer(syncSqlConnection, masterSqlConnection, currentPath, subdomain);
                            // Per-item load failures are returned in a dictionary and do not stop
                            // the sync. Further down they mark the logged result as an error and
                            // list the item names.
                            var failedItems = dataTransfer.CreateSyncTables(sourceName);
                            // Needs itemsProcessed from the earlier step. Items that were not
                            // uploaded this time and are not views lose their SQL object and their
                            // record.
                            DeleteObseleteItemsAndTables(itemsProcessed, dorlavexSync, syncSqlConnection, source);
                            // Runs after the tables exist, because the split views select from the
                            // freshly created tables.
                            ProcessSyncViews(syncSqlConnection, source, dataTransfer);
                            // Saving here gives new items and split views their database IDs. The
                            // ID list and the flag update below depend on those IDs.
                            dorlavexSync.SaveChanges();
                            // Reads the loaded sync tables through the SQL connection string taken
                            // before the task started.
                            UpdateCustomPeriods(username, syncSqlConnectionString, dorlavexMaster, source);
                            using (var appContext = new AppContext(CurrentSession, null, null, null, null))
                            {
                                // Recreates any Sync View whose SQL view is missing. Dropped
                                // tables may have taken dependent views with them.
                                TryAmendSyncViews(syncSqlConnection, dorlavexSync, dorlavexMaster, appContext);

                                // Sync scripts for the source run after the views are back in
                                // place. A SyncScriptExecutionException is handled by its own
                                // catch below.
                                appContext.Master.SyncScripts.ExecuteForSource(source.ID);
                                dorlavexSync.SaveChanges();

                                // The list covers every item of the source, including the split
                                // views added above.
                                itemIDsForWhichToUpdateLooksSLikeBudgetFlag = source.Items.Select(x => x.ID).ToList();

                                UpdateItemsLooksLikeBudgetFlag(itemIDsForWhichToUpdateLooksSLikeBudgetFlag, dorlavexSync, appContext);

                                // The source is published only after every load step has
                                // succeeded. The initiator marker set by StartSyncSession is
                                // cleared.
                                source.Status = "Available";
                                source.LastUpdated = DateTime.UtcNow;
                                source.SyncInitiatedBy = null;
                                dorlavexSync.SaveChanges();

                                // Builds are queued after the Available status is saved, so
                                // scheduled builds see the finished source.
                                QueueHangfireBuilds(appContext, source.ID);
                            }

                            syncDBBuildDuration.Stop();

                            // Partial success: the run completes, but the log entry is flagged as
                            // an error and lists the failed item names.
                            if (failedItems.Count > 0)
                            {
                                error = true;
                                emailSummary = GetFailedItemsError(failedItems);
                            }
                            dorlavexMaster.LogSync(sourceName, "Standard", username, "server", itemsProcessed.Count, 0, error, emailSummary, syncDBBuildDuration.Elapsed, null);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // Cancels a pending thread abort so the pool thread is not torn down.
                        // Nothing is logged in this case.
                        Thread.ResetAbort();
                    }
                    catch (SyncScriptExecutionException e)
                    {
                        // Script failures mark the source Failed and put the script's own message
                        // straight into the sync log. A fresh master context is used because the
                        // task's master context is not in scope here.
                        TrySetSourceToFailedStatus(sourceName, syncEntityConnectionString);
                        master = new DorlavexMaster(masterEntityConnectionString.ToString());
                        master.LogSync(sourceName, "Standard", username, "server", itemsProcessed.Count, 0, true, e.Message, syncDBBuildDuration.Elapsed, null);
                    }
                    catch (Exception exception)
                    {
                        // Any other failure marks the source Failed, writes the full exception to
                        // the error log through the captured master connection string, and logs a
                        // generic message to the sync log.
                        TrySetSourceToFailedStatus(sourceName, syncEntityConnectionString);
                        LogException(exception, username, masterEntityConnectionString.ProviderConnectionString);
                        master = new DorlavexMaster(masterEntityConnectionString.ToString());
                        master.LogSync(sourceName, "Standard", username, "server", itemsProcessed.Count, 0, true, "An error occurred during the sync process. Check the error log for details.", syncDBBuildDuration.Elapsed, null);
                    }
                }).Start();
            }

            // The response does not say whether the load succeeded. The client must check the
            // source status or the sync log for that.
            return Json(new SuccessResult());
        }

        /// <summary>
        /// Rebuilds the Current folder after uploads finish. Full zips are unpacked into Current,
        /// diff zips are unpacked in place inside Diffs, and then each file left in Diffs is
        /// applied as a patch to its Current file.
        /// </summary>
        [HttpPost]
        public JsonResult EndUpload(string sourceName)
        {
            try
            {
                // Trimmed before any path is built, so the folders match the ones StartSyncSession
                // created for the same name.
                sourceName = sourceName.Trim();
                var basePath = BasePath(sourceName);
                var currentPath = CurrentPath(sourceName);
                var diffsPath = DiffsPath(sourceName);
                var zipsPath = ZipsPath(sourceName);

                ExtractAndDeleteZipFiles(currentPath, zipsPath);
                // Source and target folders are both Diffs: each zip is unpacked next to itself
                // and then deleted, so only the extracted diff files stay in the folder.
                ExtractAndDeleteZipFiles(diffsPath, diffsPath);

                // Listed after extraction, so it holds the unpacked diff text files and no zip
                // files.
                var diffFilePaths = Directory.GetFiles(diffsPath);
                foreach (var diffFilePath in diffFilePaths) PatchFile(basePath, currentPath, diffsPath, diffFilePath);

                return Json(new SuccessResult());
            }
            catch (Exception ex)
            {
                var emailMessage = "Error ending file upload for " + sourceName + ". " + ex.Message;
                var showMessage = emailMessage + " Check the error log for details.";
                // The new exception carries the contextual message and keeps only the inner
                // exception of the caught one. The caught exception's own message survives only
                // through the text of emailMessage.
                var exceptionForLogging = new Exception(emailMessage, ex.InnerException);
                LogException(exceptionForLogging);

                return Json(new ErrorResult<string>(showMessage));
            }
        }

        /// <summary>
        /// Stores a log entry sent by the client, marked as origin "client". Duration and version
        /// come from the client as they are.
        /// </summary>
        [HttpPost]
        public JsonResult LogSyncSession(string sourceName, string type, int itemCount, int warningCount, bool hasError, string error, TimeSpan syncDuration, string syncVersion)
        {
            // Authenticate has already run in OnActionExecuting, so the username read here is one
            // that already passed authentication.
            var (username, _) = Request.BasicAuthentication(); // no need to check, controller is protected by basic auth
            master.LogSync(sourceName, "Standard", username, "client", itemCount, warningCount, hasError, error, syncDuration, syncVersion);
            return Json(new SuccessResult());
        }

        /// <summary>
        /// Begins a client sync for a named source and creates the source when it does not exist
        /// yet.
        /// </summary>
        [HttpPost]
        public JsonResult StartSyncSession(string sourceName)
        {
            try
            {
                var source = GetSource(sourceName);
                if (source != null)
                {
                    // Write authorisation is checked only for an existing source. A failure goes
                    // to the catch block as an error result.
                    SingleSourceAuthoriser.AuthoriseWriteToStandardSource(source.ID);
                }
                else
                {
                    source = CreateSource(sourceName);
                }

                // Marks the source as busy. EndSyncSession or TrySetSourceToFailedStatus clears
                // SyncInitiatedBy again later.
                source.Status = "Syncing";
                source.SyncInitiatedBy = "LegacyWebAPI";
                dorlavexSync.SaveChanges();
                // Runs after the save. Diffs and Zips are emptied, but Current keeps the files
                // from the previous sync so CheckFiles can compare hashes against them.
                ManageDirectories(sourceName);
                return Json(new ValueResult<bool>(false));
            }
            catch (Exception ex)
            {
                var emailMessage = "Error starting sync session for " + sourceName + ". " + ex.Message;
                var showMessage = emailMessage + " Check the error log for details.";
                var exceptionForLogging = new Exception(emailMessage, ex.InnerException);
                LogException(exceptionForLogging);
                return Json(new ErrorResult<string>(showMessage));
            }
        }

        [HttpPost]
        public JsonResult TestConnection()
        {
            return Json(new SuccessResult());
        }

        /// <summary>
        /// Stores one uploaded file. A file with the .diff extension goes into Diffs with that
        /// extension removed, and any other file goes into Zips.
        /// </summary>
        [HttpPost]
        public JsonResult ZipFileUpload(string sourceName, bool extractZip)
        {
            try
            {
                // Only Request.Files[0] is processed. Any further files in the request are
                // ignored.
                if (Request.Files.Count < 1) throw new Exception("No file in request.");
                var file = Request.Files[0];
                if (file == null || file.ContentLength == 0)
                    throw new Exception("Error: File content is null.");

                var basePath = BasePath(sourceName);
                var fileName = Path.GetFileName(file.FileName);
                var fileExtension = Path.GetExtension(file.FileName);
                var currentPath = CurrentPath(sourceName);
                var tempFilesDirectory = "";
                if (fileExtension == ".diff")
                {
                    tempFilesDirectory = DiffsPath(sourceName);
                    // Removing only the last extension leaves the inner name. For example,
                    // "Sales.0.zip.diff" is stored as "Sales.0.zip" and is later handled as a zip
                    // inside Diffs.
                    fileName = Path.GetFileNameWithoutExtension(file.FileName);
                }
                else
                {
                    tempFilesDirectory = ZipsPath(sourceName);
                }
                var filePath = Path.Combine(tempFilesDirectory, fileName);
                // Any earlier upload with the same name is removed before saving, so a re-sent
                // file replaces the old one.
                DeleteFile(filePath);

                file.SaveAs(filePath);
                // Unpacks every file currently in the temporary folder into Current, not only the
                // file just saved.
                if (extractZip) ExtractAndDeleteZipFiles(currentPath, tempFilesDirectory);
                // Runs after the save and the optional extraction. If either of those throws, no
                // notification is sent.
                AppContext.Master.Sources.NotifyLegacySyncFileUploadOccurred();

                return Json(new SuccessResult());
            }
            catch (Exception ex)
            {
                var emailMessage = "Error uploading .zip files for " + sourceName + ". " + ex.Message;
                var showMessage = emailMessage + " Check the error log for details.";
                var exceptionForLogging = new Exception(emailMessage, ex.InnerException);
                LogException(exceptionForLogging);

                return Json(new ErrorResult<string>(showMessage));
            }
        }

        /// <summary>
        /// Returns true when an item of this source with the given name has non-null SQL. Casting
        /// the count to bit turns any count above zero into true.
        /// </summary>
        [NonAction]
        private static bool DataItemNameIsInUseBySyncView(SqlConnection sqlConnection, int sourceID, string viewName)
        {
            // Both values are passed as parameters, and a null name is sent as an empty string.
            var sql = "select cast(count(*) as bit) from [sync].[Item] where [SourceID] = @SourceID and [Name] = @Name and [SQL] is not null";
            return sqlConnection.Boolean(sql, new SqlParameter("@SourceID", sourceID), new SqlParameter("@Name", viewName ?? string.Empty));
        }

        /// <summary>
        /// Derives the view name for a split item. It removes the first matching prefix, cuts the
        /// name at the last underscore and puts the source name in front. Example: for source "Src"
        /// and an item named with a matched prefix followed by "Sales_North", the result is
        /// "Src_Sales".
        /// </summary>
        [NonAction]
        private static string GetSplitViewName(Item item, Source source)
        {
            try
            {
                string name = item.Name;
                string prefix = Dorlavex.Constants.Sync.Constants.SPLIT_ITEM_PREFIXES.FirstOrDefault(p => item.Name.StartsWith(p, StringComparison.InvariantCultureIgnoreCase));
                if (prefix != null)
                {
                    // Only the first prefix in the list that matches is removed, even if a longer
                    // prefix would also match.
                    name = name.Substring(prefix.Length);
                }
                // Without an underscore the whole remaining name is the base name. With several
                // underscores, only the part after the last one is cut: "A_B_C" becomes "A_B".
                if (name.Contains("_")) name = name.Substring(0, name.LastIndexOf("_", StringComparison.InvariantCultureIgnoreCase));
                name = source.Name + "_" + name;
                return name;
            }
            catch (Exception ex)
            {
                throw new Exception("Error determining split view name for " + item.Name + ".", ex);
            }
        }

        /// <summary>
        /// Schedules builds of every database that is ready to build after this source syncs. Each
        /// request is tagged with the source ID as its trigger.
        /// </summary>
        [NonAction]
        private void QueueHangfireBuilds(AppContext appContext, int sourceID)
        {
            try
            {
                // Opens a container scope for the session's subdomain, so the scheduler factory
                // resolves tenant-specific services. The scope is disposed when scheduling
                // returns.
                using (var container = WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope().Value.CreateNewScope(appContext.Subdomain, "dorlavex"))
                {
                    var buildSchedulerFactory = container.Resolve<IBuildSchedulerFactory>();
                    var databasesToBeBuilt = appContext.Master.Databases.GetAllReadyToBuildAfterSyncOfSource(sourceID);
                    var scheduler = buildSchedulerFactory.Create(DatabaseBuildRequestType.SCHEDULED_BY_SYNC);
                    // Requests are built lazily, so the database list is enumerated inside
                    // Schedule.
                    var requests = databasesToBeBuilt.Select(database => new BuildRequest(database.ID, DatabaseBuildRequestType.SCHEDULED_BY_SYNC, new BuildRequestMetadata { BuildTriggerSourceID = sourceID }));
                    scheduler.Schedule(requests, appContext);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Error queueing databases for build.", exception);
            }
        }

        /// <summary>
        /// Creates a Standard source and adds it to the given context, or to the request's context
        /// when none is passed. It is not saved here.
        /// </summary>
        [NonAction]
        private Source CreateSource(string sourceName, DorlavexSync taskDorlavexSync = null)
        {
            try
            {
                var source = new Source { Name = sourceName, Type = "Standard" };
                if (taskDorlavexSync == null)
                    dorlavexSync.Sources.Add(source);
                else
                    taskDorlavexSync.Sources.Add(source);
                return source;
            }
            catch (Exception ex)
            {
                throw new Exception("Error creating source " + sourceName + ".", ex);
            }
        }

        /// <summary>
        /// Missing files are skipped, and other IO errors are wrapped together with the path.
        /// </summary>
        [NonAction]
        private void DeleteFile(string filePath)
        {
            try
            {
                if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting file " + filePath + ".", ex);
            }
        }

        /// <summary>
        /// Checks each client-listed file against the server copy. Files that differ are deleted
        /// and their names are collected in md5MisMatch.
        /// </summary>
        [NonAction]
        private void DeleteMismatchedMD5Files(string currentPath, Dictionary<string, string> clientFilesMd5s, List<string> md5MisMatch)
        {
            foreach (var filePath in clientFilesMd5s.Keys)
            {
                var clientMD5 = clientFilesMd5s[filePath];
                var serverFilePath = Path.Combine(currentPath, filePath);
                // A name that resolves outside Current, for example "..\x.psv", is reported as
                // mismatched and never hashed or deleted.
                if (!IsInsideDirectory(currentPath, serverFilePath))
                {
                    md5MisMatch.Add(filePath);
                    continue;
                }
                var serverMD5 = GetMD5(serverFilePath);
                // A null hash counts as a mismatch, just like different hashes do. The hash
                // strings are compared exactly, with case.
                if (serverMD5 == null || clientMD5 != serverMD5)
                {
                    md5MisMatch.Add(filePath);
                    DeleteFile(serverFilePath);
                }
            }
        }

        /// <summary>
        /// Checks whether a path lies inside a folder after both are resolved to full paths. The
        /// comparison ignores case.
        /// </summary>
        [NonAction]
        private static bool IsInsideDirectory(string directory, string path)
        {
            // The added separator stops sibling folders from matching. Without it,
            // "C:\s\CurrentOld\a" would match root "C:\s\Current".
            var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes top-level files in Current whose names the client did not list.
        /// </summary>
        [NonAction]
        private void DeleteObseleteFiles(string currentPath, Dictionary<string, string> clientFilesMd5s)
        {
            foreach (var filePath in Directory.GetFiles(currentPath))
            {
                var fileName = Path.GetFileName(filePath);
                if (!clientFilesMd5s.Keys.Contains(fileName))
                    DeleteFile(filePath);
            }
        }

        /// <summary>
        /// Drops the tables and records of items that were not uploaded in this sync. Views are
        /// excluded, as are names in use by a Sync View.
        /// </summary>
        [NonAction]
        private void DeleteObseleteItemsAndTables(List<string> itemsProcessed, DorlavexSync dorlavexSync, SqlConnection syncSqlConnection, Source source)
        {
            // ToList takes a copy first, so items can be removed from the context while the loop
            // runs.
            foreach (var item in source.Items.Where(i => !itemsProcessed.Contains(i.Name) && !i.IsView).ToList())
                if (!DataItemNameIsInUseBySyncView(syncSqlConnection, source.ID, item.Name))
                {
                    item.DeleteSyncObject(syncSqlConnection);
                    dorlavexSync.Items.Remove(item);
                }
        }

        /// <summary>
        /// Builds the summary for the sync log: a heading line followed by the failed item names,
        /// separated by "\n". It returns an empty string when no item failed.
        /// </summary>
        [NonAction]
        private string GetFailedItemsError(Dictionary<string, Exception> failedItems)
        {
            var result = "";
            if (failedItems.Count > 0)
            {
                result += "One or more items were not loaded into database. Check the error log for details." + Environment.NewLine;
                result += string.Join("\n", failedItems.Keys);
            }

            return result;
        }

        /// <summary>
        /// Finds a source by exact name in the given context, or in the request context when none
        /// is passed. It returns null when none matches.
        /// </summary>
        [NonAction]
        private Source GetSource(string sourceName, DorlavexSync taskDorlavexSync = null)
        {
            try
            {
                return taskDorlavexSync == null
                    ? dorlavexSync.Sources.FirstOrDefault(s => s.Name == sourceName)
                    : taskDorlavexSync.Sources.FirstOrDefault(s => s.Name == sourceName);
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting source " + sourceName + ".", ex);
            }
        }

        /// <summary>
        /// Checks basic-auth credentials against master users and throws on failure, so OnException
        /// reports the failure to the client.
        /// </summary>
        [NonAction]
        private void Authenticate(HttpRequestBase requestBase)
        {
            var(username, password) = requestBase.BasicAuthentication();
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
                throw new Exception("Please provide both a username and password.");
            // The username is matched without regard to case. SingleOrDefault throws if two users
            // differ only in case.
            var user = master.Users.SingleOrDefault(u => u.Username.ToLower() == username.ToLower());
            if (user == null || !user.Authenticate(this.AppContext, password))
                throw new Exception("Incorrect username and password.");
            // Correct credentials are not enough: the user must also be an administrator or have
            // IsDorlavex set.
            if (!user.IsAdministrator && !user.IsDorlavex) throw new Exception("User is not an administrator.");
        }

        /// <summary>
        /// Prepares the per-source folders. Current is created if missing and its contents are
        /// kept. Diffs and Zips are created or emptied.
        /// </summary>
        [NonAction]
        private void ManageDirectories(string sourceName)
        {
            try
            {
                var basePath = BasePath(sourceName);
                var currentPath = CurrentPath(sourceName);
                var diffsPath = DiffsPath(sourceName);
                var zipsPath = ZipsPath(sourceName);
                var temporaryDirectories = new List<string>(new[] { diffsPath, zipsPath });
                if (!Directory.Exists(currentPath)) Directory.CreateDirectory(currentPath);
                foreach (var tempPath in temporaryDirectories)
                    if (Directory.Exists(tempPath))
                    {
                        DeleteDirectoryContents(new DirectoryInfo(tempPath));
                    }
                    else
                    {
                        Directory.CreateDirectory(tempPath);
                    }
            }
            catch (Exception ex)
            {
                throw new Exception("Error creating directories.", ex);
            }
        }

        [NonAction]
        private void PatchFile(string basePath, string currentPath, string diffsPath, string extractedFilePart)
        {
            try
            {
                var extractedFileName = Path.GetFileNameWithoutExtension(extractedFilePart);
                var appPath = AppDomain.CurrentDomain.BaseDirectory;
                // Uses the patch executable shipped under the application's bin folder, not one
                // found on the system path.
                var patchExePath = Path.Combine(appPath, "bin", "Resources", "GnuTools", "patch.exe");
                // The GNU patch flags are: -N skips patches that look already applied, -p1 strips
                // one leading path component, and whitespace differences are ignored. Example: the
                // diff part "Diffs\Sales.0.txt" patches "Current\Sales.0.psv", with basePath as
                // the working folder.
                using (var patcherProcess = Process.Start(new ProcessStartInfo(patchExePath)
                {
                    UseShellExecute = false,
                    WorkingDirectory = basePath,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    Arguments =
                        $"-Np1 --ignore-whitespace \"{Path.Combine(currentPath, extractedFileName) + ".psv"}\" \"{Path.Combine(diffsPath, extractedFileName) + ".txt"}\""
                }))
                {
                    var warningsAndErrors = patcherProcess.StandardOutput.ReadToEnd();
                    var errors = patcherProcess.StandardError.ReadToEnd();
                    patcherProcess.WaitForExit();
                    // Any text on stderr counts as failure. On stdout, only a "hunks FAILED"
                    // report does, and other warnings are allowed.
                    if (!string.IsNullOrWhiteSpace(errors))
                        throw new Exception("Could not update file.\n" + errors);
                    if (warningsAndErrors.Contains("hunks FAILED"))
                        throw new Exception("Could not update file.\n" + warningsAndErrors);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error patching file " + extractedFilePart + ".", ex);
            }
        }

        /// <summary>
        /// Registers a source item for each uploaded ".0" file and drops the existing table of each
        /// non-empty one, so the table can be recreated. The name of every registered item goes
        /// into itemsProcessed.
        /// </summary>
        [NonAction]
        private void ProcessItemsAndTrucateSqlTables(List<string> itemsProcessed, SqlConnection syncSqlConnection,
            FileInfo[] directoryFiles, Source source)
        {
            foreach (var file in directoryFiles)
                try
                {
                    var fileNameWithoutPsv = Path.GetFileNameWithoutExtension(file.Name);
                    // Example: "Sales.0.psv" becomes "Sales.0", whose extension is ".0", so the
                    // item name is "Sales". Files such as "Sales.1.psv" do not register an item.
                    var extension = Path.GetExtension(fileNameWithoutPsv);
                    if (extension == ".0")
                    {
                        var itemName = Path.GetFileNameWithoutExtension(fileNameWithoutPsv).RemoveSingleQuotesFromTableName();
                        // Items are matched by exact name. An unknown name becomes a new Standard
                        // item marked with APIv1 client metadata.
                        var item = source.Items.FirstOrDefault(i => i.Name == itemName);
                        if (item == null)
                        {
                            item = new Item
                            {
                                Name = itemName,
                                Type = "Standard",
                                ClientMetadata = "{\"Type\": \"APIv1\"}"
                            };
                            source.Items.Add(item);
                        }

                        itemsProcessed.Add(item.Name);

                        // An empty file keeps its table, which ProcessEmptyFiles has already
                        // truncated. Only files with content cause the table to be dropped.
                        if (!IsFileEmpty(file.FullName))
                        {
                            if (DataItemNameIsInUseBySyncView(syncSqlConnection, source.ID, item.Name))
                                throw new Exception("Unable to create data item " + item.Name + " for " + source.Name + ". A Sync View with the same name is already defined.");
                            // The data item name must not belong to a Sync View, because dropping
                            // its object would remove the view.
                            item.DeleteSyncObject(syncSqlConnection);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Error processing file '" + file.Name + ".", ex);
                }
        }

        /// <summary>
        /// Finds items with SQL whose view sync.&lt;source&gt;_&lt;item&gt; does not exist, and
        /// tries to create each such view.
        /// </summary>
        private void TryAmendSyncViews(SqlConnection syncSqlConnection, DorlavexSync syncContext, DorlavexMaster masterContext, AppContext appContext)
        {
            // Loads items with non-blank SQL together with their sources, so Single below can find
            // each ID that the query returns.
            var itemsWithSQL = syncContext.Items
                .Where(i => i.SQL != null && i.SQL.Trim().Length > 0)
                .Include(i => i.Source)
                .ToList();

            if (itemsWithSQL.Count() == 0) return;

            // Detects missing views by comparing INFORMATION_SCHEMA.VIEWS names in the sync schema
            // with source + "_" + item. The COLLATE clauses let names from different collations be
            // compared.
            const string sqlFormat = @"SELECT item.ID as ItemID, item.SourceID
FROM   sync.Item item, sync.Source src
WHERE  item.SourceID = src.ID
AND	   LEN(COALESCE(NULLIF(item.SQL, ''), item.SQL, '')) > 0
AND    not exists (
    SELECT 1
    FROM   INFORMATION_SCHEMA.VIEWS sv
    WHERE  sv.TABLE_NAME COLLATE DATABASE_DEFAULT = src.Name + '_' + item.Name COLLATE DATABASE_DEFAULT
    AND    sv.TABLE_SCHEMA = 'sync'
)";

            using (var sqlConnection = new IsolatedReadUncommittedSqlConnection(syncSqlConnection))
            {
                foreach (DataRow row in sqlConnection.DataTable(sqlFormat).Rows)
                {
                    int itemID = (int)row["ItemID"];
                    // Single requires each returned ID to be in the loaded list. An ID that is
                    // missing throws, and the exception leaves the method.
                    Item item = itemsWithSQL.Single(i => i.ID == itemID);
                    try
                    {
                        // A view that fails to create is skipped, so the remaining items still get
                        // their views.
                        item.CreateView(syncContext.Database, masterContext, appContext);
                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// Marks the source Failed using a fresh context from the captured connection string. Any
        /// error here is discarded, so the caller's logging still runs.
        /// </summary>
        private void TrySetSourceToFailedStatus(string sourceName, EntityConnectionStringBuilder syncEntityConnectionString)
        {
            try
            {
                using (var dorlavexSync = new DorlavexSync(syncEntityConnectionString.ToString()))
                {
                    var source = GetSource(sourceName, dorlavexSync);
                    source.Status = "Failed";
                    source.SyncInitiatedBy = null;
                    dorlavexSync.SaveChanges();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies LooksLikeBudgetData from each item's database object onto the sync item. Items
        /// without a database object are left unchanged.
        /// </summary>
        private void UpdateItemsLooksLikeBudgetFlag(List<int> itemIDs, DorlavexSync syncContext, AppContext appContext)
        {
            foreach (var id in itemIDs)
            {
                var syncItem = syncContext.Items.Find(id);
                Maybe<ISyncItemDbObject> dbItem = appContext.Master.SyncItemDatabaseObjectRepository.GetForItem(id);
                if (dbItem.HasNoValue == false)
                {
                    syncItem.LooksLikeBudgetData = dbItem.GetValueOrThrow().LooksLikeBudgetData;
                    // Changes are saved once for each updated item, not once at the end.
                    syncContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Copies a folder tree recursively and overwrites existing files. Any failure is wrapped
        /// with both paths.
        /// </summary>
        [NonAction]
        private static void CopyDirectory(string sourcePath, string destinationPath)
        {
            try
            {
                var sourceDirectory = new DirectoryInfo(sourcePath);
                var directories = sourceDirectory.GetDirectories();
                if (!Directory.Exists(destinationPath)) Directory.CreateDirectory(destinationPath);
                foreach (var file in sourceDirectory.GetFiles())
                {
                    var destinationFilePath = Path.Combine(destinationPath, file.Name);
                    file.CopyTo(destinationFilePath, true);
                }

                foreach (var directory in directories)
                {
                    var destinationDirectoryPath = Path.Combine(destinationPath, directory.Name);
                    CopyDirectory(directory.FullName, destinationDirectoryPath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error copying directory from " + sourcePath + " to " + destinationPath + ".", ex);
            }
        }

        [NonAction]
        private static string GetMD5(string filepath)
        {
            return MD5Utilities.GetMd5(filepath);
        }

        /// <summary>
        /// Builds the per-source folder under the shared sync location from master. Characters that
        /// are invalid in file names are replaced.
        /// </summary>
        [NonAction]
        private string BasePath(string sourceName)
        {
            var sharedLocation = master.GetSyncFilesLocation();
            // Splitting on invalid characters and joining with "-" replaces each of them. For
            // example, "Sales:EU" becomes "Sales-EU", and "a::b" becomes "a--b".
            var safeSourceName = string.Join("-", sourceName.Split(Path.GetInvalidFileNameChars()));
            return Path.Combine(sharedLocation, safeSourceName);
        }

        /// <summary>
        /// Selects no rows. The query only fails when the table does not exist.
        /// </summary>
        [NonAction]
        private void ConfirmSqlTableForEmptyFile(string sqlTable, SqlConnection sqlConnection)
        {
            // A "]" inside the name is doubled so the name stays inside its brackets.
            sqlConnection.Run("select top 0 * from [sync].[" + sqlTable.Replace("]", "]]") + "]");
        }

        [NonAction]
        private string CurrentPath(string sourceName)
        {
            return Path.Combine(BasePath(sourceName), "Current");
        }

        [NonAction]
        private string DiffsPath(string sourceName)
        {
            return Path.Combine(BasePath(sourceName), "Diffs");
        }

        /// <summary>
        /// Treats every file in the folder as a zip. Each one is unpacked into the target folder,
        /// overwriting existing files, and then deleted.
        /// </summary>
        [NonAction]
        private void ExtractAndDeleteZipFiles(string currentPath, string zipsPath)
        {
            try
            {
                var zipFilePaths = Directory.GetFiles(zipsPath);
                foreach (var zipFilePath in zipFilePaths)
                {
                    using (var zipFile = ZipFile.Read(zipFilePath))
                    {
                        // The zip is disposed before it is deleted, so its file handle is released
                        // first.
                        zipFile.ExtractAll(currentPath, ExtractExistingFileAction.OverwriteSilently);
                    }
                    System.IO.File.Delete(zipFilePath);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error extracting .zip file from " + currentPath + " to " + zipsPath + ".", ex);
            }
        }

        [NonAction]
        private bool IsFileEmpty(string file)
        {
            var info = new FileInfo(file);
            return info.Length == 0;
        }

        /// <summary>
        /// Logs with the basic-auth username of the current request. If that lookup throws, for
        /// example when no request is available, the error is logged with a null username.
        /// </summary>
        [NonAction]
        private void LogException(Exception exception)
        {
            try
            {
                var (username, _) = Request.BasicAuthentication();
                LogException(exception, username);
            }
            catch
            {
                LogException(exception, null);
            }
        }

        /// <summary>
        /// Writes to the master error log under "Sync". The background task passes its captured
        /// master connection string here.
        /// </summary>
        [NonAction]
        private void LogException(Exception exception, string username, string sqlConnectionString = null)
        {
            DorlavexMaster.LogError(username, "Sync", exception.GetMessage(true, true), sqlConnectionString);
        }

        /// <summary>
        /// Checks that the table exists, then empties it. Either failure is reported as a failed
        /// sync for that table.
        /// </summary>
        [NonAction]
        private void ProcessEmptyFile(string sqlTableName, SqlConnection syncSqlConnection)
        {
            try
            {
                ConfirmSqlTableForEmptyFile(sqlTableName, syncSqlConnection);
                TruncateSqlTable(sqlTableName, syncSqlConnection);
            }
            catch (Exception ex)
            {
                throw new Exception("Sync failed. Table truncation for " + sqlTableName + " failed.", ex);
            }
        }

        /// <summary>
        /// Truncates the table of every empty uploaded file, whatever its part number.
        /// </summary>
        [NonAction]
        private void ProcessEmptyFiles(FileInfo[] directoryFiles, Source source, SqlConnection syncSqlConnection)
        {
            foreach (var file in directoryFiles)
            {
                // Removes two extensions and puts the source name in front. Example: "Sales.0.psv"
                // for source "Src" gives "Src_Sales".
                var sqlTableName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(file.Name)).RemoveSingleQuotesFromTableName();
                sqlTableName = source.Name + "_" + sqlTableName;
                if (IsFileEmpty(file.FullName)) ProcessEmptyFile(sqlTableName, syncSqlConnection);
            }
        }

        [NonAction]
        private void TruncateSqlTable(string sqlTable, SqlConnection sqlConnection)
        {
            // Escapes the name the same way as ConfirmSqlTableForEmptyFile.
            sqlConnection.Run("truncate table [sync].[" + sqlTable.Replace("]", "]]") + "]");
        }

        [NonAction]
        private string ZipsPath(string sourceName)
        {
            return Path.Combine(BasePath(sourceName), "Zips");
        }

        /// <summary>
        /// Static NLog logger shared by all instances, used for the sync-end trace message.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
