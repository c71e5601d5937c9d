/*
 * Exposes internal Web API endpoints, open only to super users, that drive the sync processing
 * pipeline for a source. An upload session's ProcessFlag marks its place in processing as Pending,
 * Ready or Terminal, and the endpoints read a source's current Ready session with SingleOrDefault.
 * One pair of endpoints moves the processing pointer or force-terminates the Ready session and
 * promotes the next one. The other endpoints create upload sessions with their source logs,
 * complete them and register item uploads, handing the completion work to the deferred processing
 * service.
 */
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Coordination;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Web.ActionFilters;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

#pragma warning disable HAA0302 // Display class is allocated to pass captures as closure
#pragma warning disable HAA0502 // Explicit new reference type allocation
namespace Dorlavex.Controllers
{
    [RoutePrefix("api/syncProcessingTasks")]
    [OperationNaming]
    public class SyncProcessingTasksController : ApiController
    {
        /// <summary>
        /// Dependencies are injected; UploadSessions and Sources serve the synchronous lookups,
        /// while SyncEntities handles inserts, async queries and SaveChanges.
        /// </summary>
        public SyncProcessingTasksController(
            SharedModels.IAuthorisationRequestor authorisationRequestor,
            Shared.EF.Transactions.ISynchronisationFactory synchronisationFactory,
            LockNameRegistry lockNameRegistry,
            ISyncEntities syncEntities,
            IDbSet<EFUploadSession> uploadSessions,
            IDbSet<EFSource> sources,
            IOrderedSessionsProvider orderedSessionsProvider,
            IOrderedProcessingPointer orderedProcessingPointer,
            Sync.Processing.Endpoints.IDeferredProcessingService deferredProcessingService)
        {
            AuthorisationRequestor = authorisationRequestor;
            SynchronisationFactory = synchronisationFactory;
            LockNameRegistry = lockNameRegistry;
            SyncEntities = syncEntities;
            UploadSessions = uploadSessions;
            Sources = sources;
            OrderedSessionsProvider = orderedSessionsProvider;
            OrderedProcessingPointer = orderedProcessingPointer;
            DeferredProcessingService = deferredProcessingService;
        }

        private SharedModels.IAuthorisationRequestor AuthorisationRequestor { get; }
        private Shared.EF.Transactions.ISynchronisationFactory SynchronisationFactory { get; }
        private LockNameRegistry LockNameRegistry { get; }
        private ISyncEntities SyncEntities { get; }
        private IDbSet<EFUploadSession> UploadSessions { get; }
        private IDbSet<EFSource> Sources { get; }
        private IOrderedSessionsProvider OrderedSessionsProvider { get; }
        private IOrderedProcessingPointer OrderedProcessingPointer { get; }
        private Dorlavex.Sync.Processing.Endpoints.IDeferredProcessingService DeferredProcessingService {get;}
        #region /processing-move-attempt

        /// <summary>
        /// Tells the processing daemon to check for, and mark, the latest 'Ready' upload session for a source, 
        /// which will trigger a processing loop.
        /// The later happens when for example ending an 'Open' upload session.
        /// </summary>
        /// <param name="sourceID">A source ID to process on.</param>
        /// <returns>Whether any pointer change was made, and if so also the upload session ID that will be checked for processing.</returns>
        [HttpPost]
        [Route("processing-move-attempt")]
        public IHttpActionResult AttemptMoveProcessingPointer([FromUri] int sourceID)
        {
            // Every endpoint calls AuthoriseRequest first, so non-super users are rejected before
            // any lookup.
            AuthoriseRequest();

            // Only the not-found check matters here; the returned source is not used.
            Sources.FindOrThrowNotFound(sourceID);

            // The Ready lookup runs after the move, so the response reflects the session that is
            // Ready after this attempt, whether or not the pointer moved.
            bool hasMoved = OrderedProcessingPointer.TryMoveNext(sourceID);

            // SingleOrDefault returns null when the source has no Ready session and throws if it
            // has more than one.
            EFUploadSession uploadSession = UploadSessions
                .SingleOrDefault(session =>
                    session.SourceID == sourceID &&
                    session.ProcessFlag == "Ready");

            return Content(HttpStatusCode.OK, new
            {
                HasMoved = hasMoved,
                UploadSessionID = uploadSession?.ID
            });
        }

        #endregion /processing-move-attempt

        #region /current-processing-termination

        /// <summary>
        /// Terminates the current upload session processing task and starts the next one in line per ordering:
        /// - old 'Ready' upload session gets 'Terminal'
        /// - old 'Ready' upload session related source processing task and item processing tasks
        ///   get marked 'Cancelled'.
        /// - next in line upload session goes 'Ready' (if there's more to process), else none go 'Ready'
        /// The source needs to be in maintenance mode before running this endpoint.
        /// </summary>
        /// <param name="sourceID">A source ID to process on.</param>
        [HttpPost]
        [Route("current-processing-termination")]
        public IHttpActionResult TerminateCurrentProcessingAndJumpStartNext([FromUri] int sourceID)
        {
            AuthoriseRequest();

            // Suspension is the maintenance mode the summary requires; otherwise the request fails
            // with 412 before any synchronisation scope is created.
            EFSource source = Sources.FindOrThrowNotFound(sourceID);
            if (!source.IsSuspended)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.PreconditionFailed)
                {
                    ReasonPhrase = "Source is not in maintenance mode."
                });
            }

            // Set only when no Ready session exists; the pointer move then runs after the
            // synchronisation scope is disposed.
            bool mustMove = false;

            // All reads and flag changes for the Ready session happen inside this scope, created
            // for this source's lock name; Complete is called only on the path that saved changes,
            // so a 412 thrown inside leaves without it.
            using (Shared.Transactions.ISynchronisation synch = SynchronisationFactory.Create(SyncEntities, LockNameRegistry.GetForSource(sourceID)))
            {
                EFUploadSession readySession = UploadSessions
                    .SingleOrDefault(session =>
                        session.SourceID == sourceID &&
                        session.ProcessFlag == "Ready");

                if (readySession != null)
                {
                    // The Ready session itself must already be end-stated, or the request fails
                    // with 412 and nothing is changed.
                    if (!readySession.IsEndStated())
                    {
                        throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.PreconditionFailed)
                        {
                            ReasonPhrase = "Ready upload session is not yet end-stated."
                        });
                    }

                    // Items that never got a processing task yield null and are skipped; tasks
                    // already end-stated keep their state.
                    foreach (EFItemProcessingTask itemProcTask in readySession.ItemUploadSessions
                        .Select(itemSession => itemSession.ItemProcessingTask))
                    {
                        if (itemProcTask != null && !itemProcTask.IsEndStated())
                        {
                            itemProcTask.SetToCancelled();
                        }
                    }

                    // The same rule applies to the session's source processing task.
                    EFSourceProcessingTask sourceProcTask = readySession.SourceProcessingTask;
                    if (sourceProcTask != null && !sourceProcTask.IsEndStated())
                    {
                        readySession.SourceProcessingTask.SetToCancelled();
                    }

                    readySession.ProcessFlag = "Terminal";

                    // Flag changes made so far are still unsaved; the next session is chosen and
                    // flagged before the single SaveChanges below, so all the changes are saved
                    // together.
                    SetNextUploadSessionToReady(sourceID);

                    SyncEntities.SaveChanges();

                    synch.Complete();
                }
                else
                {
                    mustMove = true;
                }
            }

            // The result of TryMoveNext is not used; the final query below reports the outcome.
            if (mustMove)
            {
                OrderedProcessingPointer.TryMoveNext(sourceID);
            }

            // Re-read after the changes; null means nothing is left to process for the source.
            EFUploadSession newReadySession = UploadSessions
                .SingleOrDefault(session =>
                    session.SourceID == sourceID &&
                    session.ProcessFlag == "Ready");

            return Content(HttpStatusCode.OK, new
            {
                UploadSessionID = newReadySession?.ID
            });
        }

        #endregion /current-processing-termination

        #region /uploadSession

        /// <summary>
        /// Create a new upload session for the source.
        /// A new source log may be created if there's no active one for the source.
        /// </summary>
        /// <param name="sourceID"></param>
        /// <param name="readyForProcessing">
        /// If set to <c>true</c>, the created upload session will have its process flag set to 'Ready'.
        /// By having that flag, the created upload session will be processed as soon as it is 'Completed'.
        /// </param>
        /// <param name="cancellationToken">The cancellation token of this request.</param>
        /// <returns>The upload session ID and its status.</returns>
        [HttpPost]
        [Route("uploadSession")]
        public async Task<IHttpActionResult> CreateUploadSession([FromUri] int sourceID, bool readyForProcessing = true, CancellationToken cancellationToken = default)
        {
            AuthoriseRequest();

            // A missing source returns 404 rather than throwing, unlike the pointer endpoints.
            var source = await GetSourceAsync(sourceID, cancellationToken);
            if (source == null)
            {
                return Content(HttpStatusCode.NotFound, $"Source with id {sourceID} does not exist.");
            }

            // Each call adds a new source log with Syncing status and fixed client placeholders,
            // stamped with the caller's user ID.
            EFSourceLog sourceLog = new EFSourceLog
            {
                ClientHostname = "TempController",
                ClientName = "TempController",
                ClientVersion = "0.0.0.1",
                StartDate = DateTime.UtcNow,
                Status = "Syncing",
                UserID = AuthorisationRequestor.ID,
                SourceID = sourceID
            };

            SyncEntities.EFSourceLogs.Add(sourceLog);

            // ProcessFlag is Ready by default; since other endpoints read the Ready session with
            // SingleOrDefault, a second Ready session for the same source makes those reads throw.
            EFUploadSession uploadSession = new EFUploadSession
            {
                SourceID = sourceID,
                SessionGuid = Guid.NewGuid(),
                StartTime = DateTime.UtcNow,
                Status = "Open",
                SourceLog = sourceLog,
                ProcessFlag = readyForProcessing ? "Ready" : "Pending"
            };

            SyncEntities.UploadSessions.Add(uploadSession);

            // One SaveChanges inserts both the log and the session, linked through the SourceLog
            // navigation; EF fills uploadSession.ID from the database afterwards.
            SyncEntities.SaveChanges();

            var response = new
            {
                id = uploadSession.ID,
                uploadSession.Status
            };

            // Responds 201 with the generated ID and the Open status.
            return Content(HttpStatusCode.Created, response);
        }


        [HttpPatch]
        [Route("uploadSession/{uploadSessionID}")]
        public async Task<IHttpActionResult> UpdateUploadSessionStatus(
            [FromUri] int uploadSessionID, UploadSessionStatusPatch patch, CancellationToken cancellationToken)
        {
            AuthoriseRequest();
            // Loads the session with its item upload sessions; a missing session gives 404.
            EFUploadSession uploadSession = await GetUploadSessionAsync(uploadSessionID, cancellationToken);
            if (uploadSession == null)
            {
                return Content(HttpStatusCode.NotFound, $"Upload session with id {uploadSessionID} does not exist.");
            }

            // Any status other than Complete, compared case-sensitively, gives 400.
            if (patch.Status != "Complete")
            {
                return Content(HttpStatusCode.BadRequest, "Only 'Complete' status is allowed in this update.");
            }

            // Repeating the request for an already complete session answers 204 without calling
            // the service again.
            if (uploadSession.Status == "Complete")
            {
                // Assume that the request was already processed and completed.
                return StatusCode(HttpStatusCode.NoContent);
            }

            // Completion is requested by source ID, not by this session's ID.
            await DeferredProcessingService.CompleteSourceUploadSession(uploadSession.SourceID);

            var response = new
            {
                id = uploadSession.ID,
                uploadSession.Status
            };

            return Content(HttpStatusCode.OK, response);
        }

        [HttpPost]
        [Route("uploadSession/{uploadSessionID}/items/{itemID}/processingTasks")]
        public async Task<IHttpActionResult> EnqueueItemProcessingTask(
            long uploadSessionID, int itemID, CancellationToken cancellationToken)
        {
            AuthoriseRequest();

            // The session is loaded with its item upload sessions, which the duplicate check below
            // relies on.
            EFUploadSession uploadSession = await GetUploadSessionAsync(uploadSessionID, cancellationToken);
            if (uploadSession == null)
            {
                return Content(HttpStatusCode.NotFound, $"Upload session with id {uploadSessionID} does not exist.");
            }

            // EF6's FindAsync takes the cancellation token first, then the key values.
            EFItem item = await SyncEntities.EFItems.FindAsync(cancellationToken, itemID);
            if (item == null)
            {
                return Content(HttpStatusCode.NotFound, $"Item {itemID} does not exist.");
            }

            // The item and the session must share a source; for example, an item of source 7 sent
            // against a session of source 9 gives 400.
            if (item.SourceID != uploadSession.SourceID)
            {
                return Content(HttpStatusCode.BadRequest,
                    $"Item {itemID} does not belong to source {uploadSession.SourceID} that the upload session is related to.");
            }

            // One item upload session is allowed per item and session; SingleOrDefault would throw
            // if duplicates were already stored.
            if (uploadSession.ItemUploadSessions.SingleOrDefault(ius => ius.ItemID == itemID) != null)
            {
                return Content(HttpStatusCode.BadRequest,
                    $"Item {itemID} has already been requested to process for this session.");
            }

            // One timestamp is shared by the item log and the item upload session.
            DateTime nowUtc = DateTime.UtcNow;

            // The first SaveChanges is needed so itemLog.ID exists before the item upload session
            // references it; the transaction keeps both inserts together, and disposing it without
            // Commit rolls them back.
            using (DbContextTransaction dbTransaction = SyncEntities.Database.BeginTransaction())
            {
                EFItemLog itemLog = new EFItemLog
                {
                    Item = item,
                    SourceLog = uploadSession.SourceLog,
                    StartDate = nowUtc,
                    Status = "Syncing"
                };

                SyncEntities.EFItemLogs.Add(itemLog);
                SyncEntities.SaveChanges();

                EFItemUploadSession itemUploadSession = new EFItemUploadSession
                {
                    ItemID = item.ID,
                    ItemLogID = itemLog.ID,
                    UploadSession = uploadSession,
                    StartTime = nowUtc,
                    Status = "Open"
                };

                SyncEntities.ItemUploadSessions.Add(itemUploadSession);
                SyncEntities.SaveChanges();

                dbTransaction.Commit();
            }

            // Deferred completion runs only after the commit and is keyed by item ID alone.
            await DeferredProcessingService.CompleteItemUploadSession(itemID);

            // Responds 202 with an empty JSON object.
            return Content(HttpStatusCode.Accepted, new { });
        }

        /// <summary>
        /// Request body for the PATCH endpoint; only Status is read.
        /// </summary>
        public class UploadSessionStatusPatch
        {
            public string Status { get; set; }
        }

        #endregion /uploadSession

        #region private methods

        /// <summary>
        /// Throws NotAuthorisedException for any caller that is not a super user.
        /// </summary>
        private void AuthoriseRequest()
        {
            if (!AuthorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("Endpoint is internal only.");
            }
        }

        /// <summary>
        /// Marks every session the provider reports as processed Terminal and the next eligible one
        /// Ready, if there is one; it does not save, so the caller must call SaveChanges.
        /// </summary>
        private void SetNextUploadSessionToReady(int sourceID)
        {
            (var processedSessions, var nextUploadSession) = OrderedSessionsProvider.GetNextEligibleSessionToProcess(sourceID);

            foreach (EFUploadSession processedSession in processedSessions)
            {
                processedSession.ProcessFlag = "Terminal";
            }

            if (nextUploadSession != null)
            {
                nextUploadSession.ProcessFlag = "Ready";
            }
        }

        /// <summary>
        /// Eager-loads ItemUploadSessions and returns null when no session has the ID; int IDs from
        /// the PATCH route widen to long.
        /// </summary>
        private async Task<EFUploadSession> GetUploadSessionAsync(long uploadSessionID, CancellationToken cancellationToken)
        {
            return await SyncEntities.UploadSessions
                .Include(s => s.ItemUploadSessions)
                .FirstOrDefaultAsync(s => s.ID == uploadSessionID, cancellationToken);
        }

        /// <summary>
        /// Returns null when the source does not exist, letting callers answer 404.
        /// </summary>
        private async Task<EFSource> GetSourceAsync(int sourceID, CancellationToken cancellationToken)
        {
            return await SyncEntities.EFSources.FindAsync(cancellationToken, sourceID);
        }

        #endregion private methods
    }
}
#pragma warning restore HAA0302 // Display class is allocated to pass captures as closure
#pragma warning restore HAA0502 // Explicit new reference type allocation
