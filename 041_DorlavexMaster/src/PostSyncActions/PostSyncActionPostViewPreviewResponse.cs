using Dorlavex.Models;

namespace Dorlavex.Master.PostSyncActions
{
    /// <summary>
    /// A stored view preview: its ID, to fetch further pages with, and its first page.
    /// </summary>
    public class PostSyncActionPostViewPreviewResponse
    {
        public string Id { get; set; }
        public TableResult FirstPage { get; set; }
    }
}
