using System;

namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// What is known of one stored part file of an item (api/items/{id}/parts), without its
    /// content. Index is the part's number within the item.
    /// </summary>
    public class ItemPartMetadata
    {
        public int ItemID { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The MD5 of the part's bytes; the client skips parts whose MD5 the server already holds.
        /// </summary>
        public string Md5 { get; set; }

        public long Size { get; set; }

        public DateTime LastModified { get; set; }
    }
}
