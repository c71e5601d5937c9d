/*
 * Manages sources as SourceDto models over EFSource entities. It covers create, delete, existence
 * checks, name lookups and ownership. It also drives a source's sync lifecycle through start,
 * process, end, fail and cancel calls keyed by source ID.
 */
using Dorlavex.Identity;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISourceContext : IEntityTypeContext<SourceDto, EFSource>
    {
        void Create(SourceDto model);

        /// <summary>
        /// fromCA defaults to false.
        /// </summary>
        void Delete(int id, bool fromCA = false);

        bool DoesSourceExist(string name);

        IEnumerable<SourceDto> GetAll();

        SourceDto GetByID(int id);

        SourceDto GetByName(string name);

        string GetPersonalUserUploadSourceName(UserId userID);

        void Sync_End(int sourceID, bool isAdHoc = false);

        SourceDto TryGetByName(string name);

        /// <summary>
        /// The cancel message defaults to the text Canceled.
        /// </summary>
        void Sync_Cancel(int sourceID, string message = "Canceled");

        bool SourceIsSyncing(int sourceID);

        void Sync_Fail(int sourceID, string message, bool isAdHoc = false);

        void Sync_Process(int sourceID);

        void CustomActionsSyncStart(int sourceID, SourceStartRequest model);

        /// <summary>
        /// isUserUpload has no default, unlike the isAdHoc flags on Sync_End and Sync_Fail, which
        /// default to false.
        /// </summary>
        void Sync_Start(int sourceID, SourceStartRequest model, bool isUserUpload);

        /// <summary>
        /// isSourceLocked defaults to false.
        /// </summary>
        void SetOwnersForSource(int sourceID, IEnumerable<UserId> ownerIDs, bool isSourceLocked = false);
        
        IEnumerable<SourceDto> GetAllUsedByDatabaseDesign(int databaseID);
    }
}
