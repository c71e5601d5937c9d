namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Source, item and view names used to describe a post-sync action view.
    /// </summary>
    public class PostSyncActionViewInfo
    {
        /// <summary>
        /// Source ID
        /// </summary>
        public int SourceId { get; set; }

        /// <summary>
        /// Name of source
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Name of item
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Name of view
        /// </summary>
        public string ViewName { get; set; }
    }
}
