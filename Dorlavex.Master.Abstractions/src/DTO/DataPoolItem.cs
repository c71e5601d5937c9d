namespace Dorlavex.Master.Abstractions.DTO
{
    /// <summary>
    /// A sync item with its source, as the data pool lists it. ItemObjectName is the item's table or view name
    /// (source name, "_", item name).
    /// </summary>
    public class DataPoolItem
    {
        public int ItemID { get; set; }

        public string ItemName { get; set; }

        public string ItemObjectName { get; set; }

        public bool IsView { get; set; }

        public string ItemStatus { get; set; }

        public int SourceID { get; set; }

        public string SourceName { get; set; }

        public string SourceStatus { get; set; }

        public string SyncInitiatedBy { get; set; }
    }
}
