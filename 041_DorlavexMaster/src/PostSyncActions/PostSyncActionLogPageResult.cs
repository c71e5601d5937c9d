using System.Collections.Generic;
using Dorlavex.ETL.PostSyncActions.Logs;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// One page of an action's run logs and the number of logs across all pages.
    /// </summary>
    public class PostSyncActionLogPageResult
    {
        public PostSyncActionLogPageResult(IEnumerable<PostSyncActionLog> page, int totalCount)
        {
            Page = page;
            TotalCount = totalCount;
        }

        public IEnumerable<PostSyncActionLog> Page { get; }
        public int TotalCount { get; }
    }
}
