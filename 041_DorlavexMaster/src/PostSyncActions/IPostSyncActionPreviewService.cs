/*
 * Previews a post-sync action's script and view, identified by source and action IDs, returning
 * table results; it also supports cancelling a script preview and running a staging action.
 */
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Shared.Helpers;

namespace Dorlavex.Master.PostSyncActions
{
    public interface IPostSyncActionPreviewService
    {
        PostSyncActionDto PostScriptPreview(int sourceId, int actionId, PostSyncActionPreviewRequest dto, string sessionId);
        void CancelScriptPreview(int sourceId, int actionId, string sessionId);
        /// <summary>
        /// Unlike the post and cancel calls, fetching script results takes no session ID.
        /// </summary>
        TableResult GetScriptResults(int sourceId, int actionId, TableRequest request);
        PostSyncActionPostViewPreviewResponse PostViewPreview(int sourceId, int actionId, PostSyncActionPreviewRequest request, int? top);
        TableResult GetViewPreview(int sourceId, int actionId, string previewId, PageRequest pageRequest);
        void RunStagingAction(int sourceId, int actionId, string sessionId);
    }
}
