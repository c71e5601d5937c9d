namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories
{
    /// <summary>
    /// A saved version of a post-sync action, flagged when it is the action's current version.
    /// </summary>
    public class PostSyncActionHistoryWithIsLatest
    {
        public PostSyncActionHistory PostSyncActionHistory { get; set; }
        public bool IsLatest { get; set; }
    }
}
