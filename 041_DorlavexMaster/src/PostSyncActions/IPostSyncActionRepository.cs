/*
 * Reads post-sync actions with their logs, histories and result tables, and deletes logs. Each
 * call returns a CSharpFunctionalExtensions Result, whose Value throws on failure, so check
 * IsSuccess first.
 */
using System.Collections.Generic;
using System.Data;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Master.PostSyncActions
{
    public interface IPostSyncActionRepository
    {
        Result<PostSyncActionCollection> GetCollection(SyncSourceId id);
        Result<IEnumerable<PostSyncActionWithSourceDetails>> GetAll();
        Result<PostSyncAction> Get(SyncSourceId sourceId, PostSyncActionId actionId);
        Result<PostSyncActionLogPageResult> GetLogPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest);
        /// <summary>
        /// Returns a plain Result with no value, carrying only success or failure.
        /// </summary>
        Result DeleteLogs(SyncSourceId sourceId, PostSyncActionId postSyncActionId);
        Result<PostSyncActionHistoryPageResult> GetHistoryPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest);
        /// <summary>
        /// Unlike the other members, this is keyed by history ID and action ID, with no source ID.
        /// </summary>
        Result<PostSyncActionHistory> GetPostSyncActionHistory(PostSyncActionHistoryId id, PostSyncActionId actionId);
        Result<DataTable> GetResults(SyncSourceId sourceId, PostSyncActionId actionId);
        /// <summary>
        /// Looks the action up by source and item names rather than by IDs.
        /// </summary>
        Result<PostSyncActionWithSourceId> GetPostSyncActionFromStagingItem(SyncSourceName targetSourceName, SyncItemName targetItemName);
    }
}
