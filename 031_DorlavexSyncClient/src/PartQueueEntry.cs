/*
 * A queued part paired with a decision to upload or skip it. ClearContent can strip the part down
 * to its metadata.
 */
using Dorlavex.Sync.CrossRuntime;

namespace Dorlavex.Sync.Client
{
    public class PartQueueEntry
    {
        public enum Actions { Upload, Skip }

        public Actions Action { get; set; }

        public ItemPart ItemPart { get; set; }

        public PartQueueEntry ClearContent()
        {
            // Replaces the part in place and returns this entry, so calls can be chained after the
            // content is dropped.
            ItemPart = (ItemPart)ItemPart.AsMetadataOnly();
            return this;
        }
    }
}
