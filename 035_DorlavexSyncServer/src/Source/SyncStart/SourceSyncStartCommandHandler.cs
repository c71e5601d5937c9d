/*
 * Starts a sync by marking the source as Syncing, recording who initiated it, and adding a new
 * Syncing source log filled from the client's start request. In DeferredProcessingWebApi mode it
 * also adds an Open, Pending upload session with a fresh sequential GUID, linked to that log.
 * Unless the mode is CustomActions, the part storage is told the sync is starting. Entities are
 * only added to their sets; this handler never saves.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using System;
using System.Data.Entity;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class SourceSyncStartCommandHandler : ICommandHandler<SourceSyncStartCommand>
    {
        public SourceSyncStartCommandHandler(
            IDbSet<EFSource> sources,
            IDbSet<EFSourceLog> sourcelogs,
            IDbSet<EFUploadSession> uploadSessions,
            IItemStorageFactory itemStorageFactory)
        {
            Sources = sources;
            Sourcelogs = sourcelogs;
            UploadSessions = uploadSessions;
            ItemStorageFactory = itemStorageFactory;
        }

        private IDbSet<EFSource> Sources { get; }

        private IDbSet<EFSourceLog> Sourcelogs { get; }

        private IDbSet<EFUploadSession> UploadSessions { get; }

        private IItemStorageFactory ItemStorageFactory { get; }

        public void Handle(SourceSyncStartCommand command)
        {
            // One UTC time serves as both the log's StartDate and the upload session's StartTime.
            var now = DateTime.UtcNow;

            var sourceID = command.SourceID;

            var userID = command.UserID;

            var sourceStartRequest = command.SourceStartRequest;

            var sourceSessionStartMode = command.SourceSessionStartMode;

            // Throws when the source does not exist, before any entity is changed or added.
            var sourceEntity = Sources.FindOrThrowNotFound(sourceID);

            sourceEntity.Status = Status.Syncing.ToStorage();
            sourceEntity.SyncInitiatedBy = command.InitiatedBy;

            var sourcelogEntity = new EFSourceLog
            {
                ClientHostname = sourceStartRequest.ClientHostname,
                ClientName = sourceStartRequest.ClientName,
                ClientVersion = sourceStartRequest.ClientVersion,
                StartDate = now,
                Status = SessionLogStatus.Syncing.ToStorage(),
                UserID = userID,
                SourceID = sourceID
            };

            Sourcelogs.Add(sourcelogEntity);

            if (sourceSessionStartMode == SourceSessionStartMode.DeferredProcessingWebApi)
            {
                // The session is linked through its SourceLog navigation property because the new
                // log is not saved yet and has no assigned ID.
                var uploadSession = new EFUploadSession
                {
                    SourceID = sourceID,
                    SessionGuid = MassTransit.NewId.NextGuid(),
                    StartTime = now,
                    Status = Status.Open.ToStorage(),
                    ProcessFlag = ProcessFlag.Pending.ToStorage(),
                    SourceLog = sourcelogEntity
                };

                UploadSessions.Add(uploadSession);
            }

            if (sourceSessionStartMode != SourceSessionStartMode.CustomActions)
            {
                // clean out part and search tables in preparation for new sync
                ItemStorageFactory.CreatePartStorage().OnSyncStart(sourceEntity);
            }
        }
    }
}
