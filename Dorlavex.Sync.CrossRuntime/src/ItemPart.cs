using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// One part file of an item as the sync client builds and uploads it: the metadata plus the
    /// part's bytes.
    /// </summary>
    public class ItemPart : ItemPartMetadata
    {
        public byte[] Bytes { get; set; }

        public string PartFileName { get; set; }

        /// <summary>
        /// A copy without the bytes, so a queued part no longer holds its content in memory. The
        /// copy is still an ItemPart.
        /// </summary>
        public ItemPartMetadata AsMetadataOnly() =>
            new ItemPart
            {
                ItemID = ItemID,
                Index = Index,
                Md5 = Md5,
                Size = Size,
                LastModified = LastModified,
                PartFileName = PartFileName
            };
    }
}
