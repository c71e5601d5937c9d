using System.Collections.Generic;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// One page of an action's saved versions and the number of versions across all pages.
    /// </summary>
    public class PostSyncActionHistoryPageResult
    {
        public PostSyncActionHistoryPageResult(IEnumerable<PostSyncActionHistoryWithIsLatest> page, int totalCount)
        {
            Page = page;
            TotalCount = totalCount;
        }

        public IEnumerable<PostSyncActionHistoryWithIsLatest> Page { get; }
        public int TotalCount { get; }
    }
}
