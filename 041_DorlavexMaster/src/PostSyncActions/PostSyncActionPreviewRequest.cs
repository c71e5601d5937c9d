namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// SQL sent to preview a post-sync action's script or view, or to resolve its columns.
    /// </summary>
    public class PostSyncActionPreviewRequest
    {
        public string Sql { get; set; }
    }
}
