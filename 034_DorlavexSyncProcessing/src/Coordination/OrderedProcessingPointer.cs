/*
 * Keeps, for each source, one upload session flagged "Ready", and moves that flag to the next
 * session once the current one may be retired. TryMoveNext holds a per-source lock while it
 * decides whether the Ready session can become "Terminal". It returns false, saving nothing, when
 * that session or its tasks are still unfinished. Otherwise it marks the session Terminal and asks
 * the ordered sessions provider for skippable Pending sessions, which it marks Terminal, and for
 * the next eligible one, which it marks Ready. It then saves the context and completes the
 * synchronisation. A true result means the pointer advanced, even when no next session exists.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server;
using Shared.EF.Transactions;
using Shared.Extensions;

namespace Dorlavex.Sync.Processing.Coordination
{
    internal class OrderedProcessingPointer : IOrderedProcessingPointer
    {
        public OrderedProcessingPointer(
            IDbSet<EFUploadSession> uploadSessions,
            IDbSet<EFItemUploadSession> itemUploadSessions,
            ISyncDbContext syncDbContext,
            ISynchronisationFactory synchronisationFactory,
            LockNameRegistry lockNameRegistry,
            IOrderedSessionsProvider orderedSessionsProvider)
        {
            UploadSessions = uploadSessions;
            ItemUploadSessions = itemUploadSessions;
            SyncDbContext = syncDbContext;
            SynchronisationFactory = synchronisationFactory;
            LockNameRegistry = lockNameRegistry;
            OrderedSessionsProvider = orderedSessionsProvider;
        }

        private IDbSet<EFUploadSession> UploadSessions { get; }
        private IDbSet<EFItemUploadSession> ItemUploadSessions { get; }
        private ISyncDbContext SyncDbContext { get; }
        private ISynchronisationFactory SynchronisationFactory { get; }
        private LockNameRegistry LockNameRegistry { get; }
        private IOrderedSessionsProvider OrderedSessionsProvider { get; }

        public bool TryMoveNext(int sourceID)
        {
            // Callers for the same source share one lock name. The early returns below leave the
            // block without SaveChanges or Complete.
            using (var synchronisation = SynchronisationFactory.Create(SyncDbContext, LockNameRegistry.GetForSource(sourceID)))
            {
                // SingleOrDefault throws if more than one session for the source is flagged Ready.
                var uploadSession = UploadSessions.SingleOrDefault(session => session.SourceID == sourceID && session.ProcessFlag == "Ready");

                if (uploadSession != null)
                {
                    if (!uploadSession.IsEndStated())
                    {
                        return false;
                    }

                    // The tasks are loaded into a list, so the two checks below work on the same
                    // in-memory snapshot.
                    var allUploadSessionItemTasks = RetrieveAllItemProcessingTasksForUploadSession(uploadSession);

                    if (allUploadSessionItemTasks.Any(task => !task.IsEndStated()))
                    {
                        return false;
                    }

                    // The extra checks apply only when the session and all of its item tasks are
                    // complete. For example, a complete session with all items complete, no source
                    // task and ForceTermination false returns false and stays Ready. If any item
                    // task ended without completing, these checks are skipped and the session is
                    // retired.
                    if (uploadSession.IsComplete())
                    {
                        if (allUploadSessionItemTasks.All(task => task.IsComplete()))
                        {
                            if (uploadSession.SourceProcessingTask != null)
                            {
                                if (!uploadSession.SourceProcessingTask.IsEndStated())
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (!uploadSession.ForceTermination)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                    uploadSession.ProcessFlag = "Terminal";
                }

                // Runs even when no session was Ready, which lets a source with nothing Ready pick
                // up its oldest eligible Pending session.
                SetNextUploadSessionToReady(sourceID);

                SyncDbContext.SaveChanges();
                synchronisation.Complete();
            }

            return true;
        }

        private void SetNextUploadSessionToReady(int sourceID)
        {
            var nextSessionsResult = OrderedSessionsProvider.GetNextEligibleSessionToProcess(sourceID);
            var sessionsToMarkTerminal = nextSessionsResult.Item1;
            var nextEligibleSession = nextSessionsResult.Item2;

            foreach (var sessionItem in sessionsToMarkTerminal)
            {
                sessionItem.ProcessFlag = "Terminal";
            }

            // A null means no Pending session qualified, so after this call the source has no
            // Ready session.
            if (nextEligibleSession != null)
            {
                nextEligibleSession.ProcessFlag = "Ready";
            }
        }

        /// <summary>
        /// Item sessions without a processing task are left out.
        /// </summary>
        private IList<EFItemProcessingTask> RetrieveAllItemProcessingTasksForUploadSession(
            EFUploadSession uploadSession)
        {
            return ItemUploadSessions
                .Where(itemSession => itemSession.UploadSessionID == uploadSession.ID)
                .Select(itemSession => itemSession.ItemProcessingTask)
                .WhereNotNull().ToList();
        }
    }
}
