/*
 * Finds an upload session by its GUID, as the stored entity or as UploadSessionForNewIssues, which
 * can be saved back.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.UploadSession;

public interface IUploadSessionsRepository
{
    EFUploadSession FindByGuidOrThrowNotFound(Guid sessionGuid);

    Maybe<UploadSessionForNewIssues> GetUploadSessionForNewIssues(Guid sessionGuid);

    void Save(UploadSessionForNewIssues uploadSession);
}
