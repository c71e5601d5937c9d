/*
 * Builds a per-source report of upload sessions, one summary row per session. Each row carries
 * timing, status, per-status item counts and the latest item completion time. `GetSummaries`
 * filters the injected session set by source and projects each session into a
 * `SyncSessionSummary`. Nothing is run here: the caller receives a query that executes only when
 * it is enumerated.
 */
using Dorlavex.Sync.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace Dorlavex.Controllers.API
{
    public class SyncSessionSummaryProvider : ISyncSessionSummaryProvider
    {
        public SyncSessionSummaryProvider(IDbSet<EFUploadSession> uploadSessions)
        {
            UploadSessions = uploadSessions;
        }

        private IDbSet<EFUploadSession> UploadSessions { get; }

        /// <summary>
        /// The result is a deferred `IQueryable`, so the nested grouping and counting below becomes
        /// part of the query the provider translates, not separate in-memory loops.
        /// </summary>
        public IQueryable<SyncSessionSummary> GetSummaries(int sourceID)
        {
            return UploadSessions
                .Where(uploadSession => uploadSession.SourceID == sourceID)
                .Select(uploadSession => new SyncSessionSummary
                {
                    SessionGuid = uploadSession.SessionGuid,
                    StartTime = uploadSession.StartTime,
                    ProcessingStartTime = uploadSession.SourceProcessingTask == null ? null : uploadSession.SourceProcessingTask.ProcessingStartTime,
                    UploadSessionEndTime = uploadSession.EndTime,
                    UploadSessionStatus = uploadSession.Status,
                    UploadSessionProcessFlag = uploadSession.ProcessFlag,
                    ItemUploadStatusCounts = uploadSession.ItemUploadSessions.GroupBy(session => session.Status).Select(grouping => new StatusCount
                    {
                        Status = grouping.Key,
                        Count = grouping.Count()
                    }),
                    ItemProcessingStatusCounts = uploadSession.ItemUploadSessions
                        .Where(session => session.ItemProcessingTask != null)
                        .Select(session => session.ItemProcessingTask)
                        .GroupBy(task => task.Status)
                        .Select(grouping => new StatusCount
                        {
                            Status = grouping.Key,
                            Count = grouping.Count()
                        }),
                    MaxItemProcessingEndTime = uploadSession.ItemUploadSessions
                        .Where(session => session.ItemProcessingTask != null)
                        .Select(session => session.ItemProcessingTask)
                        .Max(task => (DateTime?)task.CompleteTime),
                    SourceProcessingStatusEndTime = uploadSession.SourceProcessingTask == null ? null : new SourceProcessingStatusEndTime
                    {
                        Status = uploadSession.SourceProcessingTask.Status,
                        EndTime = uploadSession.SourceProcessingTask.CompleteTime
                    },
                });
        }
    }
}
