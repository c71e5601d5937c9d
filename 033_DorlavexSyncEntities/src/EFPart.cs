using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    /// <summary>
    /// One numbered part of an item's data; the nullable flags record what the latest sync did to
    /// this part.
    /// </summary>
    [Table("sync.Part")]
    public class EFPart
    {
        public int ID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// Index is the part number within the item and is matched by PartIndex on upload session
        /// events.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Was the last part we received a new record?
        /// If the row doesn't exist we don't know!
        /// </summary>
        public bool? LatestSyncNew { get; set; }

        /// <summary>
        /// Was the last part we received a patch against an existing record?
        /// If theis row doesn't exist we don't know!
        /// </summary>
        public bool? LatestSyncPatched { get; set; }

        /// <summary>
        /// Was the last part we received a replacement of an existing record?
        /// If theis row doesn't exist we don't know!
        /// </summary>
        public bool? LatestSyncReplaced { get; set; }

        /// <summary>
        /// Did the client attempt to update this part but it failed service side?
        /// </summary>
        public bool? LatestSyncPatchFailed { get; set; }

        public virtual EFItem Item { get; set; }
    }
}
