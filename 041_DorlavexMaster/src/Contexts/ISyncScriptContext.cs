/*
 * Manages the SyncScript items of a source. It covers CRUD with single and list deletes, plain and
 * paged listings, moving a script up or down in sequence, run checks and execution per source, and
 * SQL preview execution with results fetched by job ID. It also exposes lookups of post-sync
 * action view info, the model-to-entity property map and entity lookup by key values.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Models;
using Dorlavex.Master.Models;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.Sync.Entities;
using Shared.Helpers;
using System.Collections.Generic;
using System.Threading;

namespace Dorlavex.Master.Contexts
{
    public interface ISyncScriptContext
    {
        void Create(SyncScript model);

        void Delete(int id);

        void Delete(List<int> ids);
        
        IEnumerable<SyncScript> GetAll();

		PageResponse<SyncScript> GetAll(PageRequest request);

        IEnumerable<SyncScript> GetAllForSource(int sourceID);

        PageResponse<SyncScript> GetAllForSource(PageRequest request, int sourceID);

        SyncScript GetByID(int id);

        void UpdateWithValidateSourceFromSolution(SyncScript model);

        void Update(SyncScript model);

        void DemoteInSequence(int id);

        void PromoteInSequence(int id);
        
        void CheckCanStartNewRun(int id);

        void ExecuteForSource(int sourceID);

        /// <summary>
        /// The CancellationToken lets a caller stop a preview that is still running.
        /// </summary>
        void ExecutePreview(int id, string sql, CancellationToken cancellationToken);

        TableResult GetPreviewResults(int syncScriptID, string jobID, TableRequest request);

        void ValidateIsNotFromSolutionSource(int sourceID);

        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        
        EFSyncScript GetEntityByID(params object[] keyValues);
        
        PostSyncActionViewInfo GetPostSyncActionViewInfoForStagedItem(string sourceName, string itemName);
        
        /// <summary>
        /// Returns Maybe, so the result may be absent, whereas the staged-item lookup above returns
        /// the info directly.
        /// </summary>
        Maybe<PostSyncActionViewInfo> GetPostSyncActionViewInfoIfStagingView(string viewName);
    }
}
