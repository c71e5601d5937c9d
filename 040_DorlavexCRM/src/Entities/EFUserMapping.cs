namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [UserMapping] table: a linking code of a mapped item's owner column that
    /// stands for the user UserID.
    /// </summary>
    public class EFUserMapping
    {
        public int ID { get; set; }
        public int MappedItemID { get; set; }
        public string SyncItemLinkingCode { get; set; }
        public string Type { get; set; }
        public int UserID { get; set; }
    }
}
