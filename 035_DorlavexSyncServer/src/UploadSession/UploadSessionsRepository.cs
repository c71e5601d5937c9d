/*
 * Loads upload sessions by GUID, eagerly including the source processing task and each item
 * session's processing task, and maps them to and from UploadSessionForNewIssues. Reading builds a
 * dictionary of item tasks keyed by task ID, each holding its current status and the clock. Saving
 * appends every new issue, forces termination when there are new issues, copies changed task
 * statuses and complete times onto the entities, and commits through the context.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Time;
using System;
using System.Data.Entity;
using System.Linq;
using Shared.ContextHelpers;
using Shared.EF.Context;

namespace Dorlavex.Sync.Server.UploadSession
{
    internal class UploadSessionsRepository : IUploadSessionsRepository
    {
        public UploadSessionsRepository(IDbSet<EFUploadSession> uploadSessionsDbSet, IClock clock, ISyncDbContext syncDbContext)
        {
            UploadSessionsDbSet = uploadSessionsDbSet;
            Clock = clock;
            SyncDbContext = syncDbContext;
        }

        private IDbSet<EFUploadSession> UploadSessionsDbSet { get; }

        private IClock Clock { get; }

        private ISyncDbContext SyncDbContext { get; }

        public EFUploadSession FindByGuidOrThrowNotFound(Guid sessionGuid)
        {
            return FindByGuidOrNone(sessionGuid).GetValueOrThrow(new NotFoundException(typeof(EFUploadSession), sessionGuid.ToString()));
        }

        public Maybe<UploadSessionForNewIssues> GetUploadSessionForNewIssues(Guid sessionGuid)
        {
            return FindByGuidOrNone(sessionGuid)
                .Map(uploadSessionEntity =>
                {
                    // ToDictionary throws if two tasks share an ID.
                    var uploadSessionTasksByID = uploadSessionEntity
                        .GetItemProcessingTaskEntities()
                        .ToDictionary(task => task.ID, task => new ItemProcessingTaskForStatusChange(task.ID, task.Status.ToShared<ProcessingTaskStatus>(), Clock));

                    return new UploadSessionForNewIssues(
                        uploadSessionEntity.ID,
                        uploadSessionEntity.SourceID,
                        uploadSessionEntity.ForceTermination,
                        uploadSessionTasksByID);
                });
        }

        public void Save(UploadSessionForNewIssues uploadSession)
        {
            var uploadSessionEntity = UploadSessionsDbSet.Find(uploadSession.ID);

            foreach (var issueDetail in uploadSession.NewIssues)
            {
                uploadSessionEntity.UploadSessionIssues.Add(
                    new EFUploadSessionIssue { UploadSessionID = uploadSession.ID, Detail = issueDetail.Value });
            }

            // Termination is forced only once. For example, two new issues on a session not yet
            // forced set ForceTermination, while issues on an already forced session are only
            // added.
            if (uploadSession.NewIssues.Any() && !uploadSession.IsTerminationAlreadyForcedForThisSession)
            {
                uploadSessionEntity.ForceTermination = true;
            }

            foreach (var itemProcessingTask in uploadSession.ItemProcessingTasksByID.Values)
            {
                // Tasks with no new status, or with a new status equal to the loaded one, are
                // skipped and their entities are left untouched.
                itemProcessingTask.NewStatus.Execute(newStatus =>
                {
                    if (newStatus != itemProcessingTask.OriginalStatus)
                    {
                        // Single throws unless the session holds exactly one task with this ID.
                        var itemProcessingTaskEntity = GetItemProcessingTaskEntityFromSessionRoot(uploadSessionEntity, itemProcessingTask.ID);

                        itemProcessingTaskEntity.Status = newStatus.ToStorage();
                        itemProcessingTaskEntity.CompleteTime = itemProcessingTask.CompleteTime;
                    }
                });
            }

            // A single SaveChanges writes the issues, the termination flag and the task updates
            // together.
            SyncDbContext.SaveChanges();
        }

        private Maybe<EFUploadSession> FindByGuidOrNone(Guid sessionGuid)
        {
            // SingleOrDefault throws if more than one session shares the GUID and gives null if
            // none does.
            var uploadSession = UploadSessionsDbSet
                .Include(uploadSession => uploadSession.SourceProcessingTask)
                .Include(uploadSession => uploadSession.ItemUploadSessions.Select(itemSession => itemSession.ItemProcessingTask))
                .Where(session => session.SessionGuid == sessionGuid)
                .SingleOrDefault();

            // Null maps to Maybe.None; a found entity converts implicitly to a Maybe holding it.
            return uploadSession != null ? uploadSession : Maybe<EFUploadSession>.None;
        }

        private EFItemProcessingTask GetItemProcessingTaskEntityFromSessionRoot(EFUploadSession uploadSession, long taskID)
        {
            return uploadSession.GetItemProcessingTaskEntities()
                .Single(itemTask => itemTask.ID == taskID);
        }
    }
}
