namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [PropertyMapping] table: a source column of a mapped item copied into a
    /// contact column (TargetProperty) or into a custom field (CustomFieldID).
    /// </summary>
    public class EFPropertyMapping
    {
        public int ID { get; set; }
        public int MappedItemID { get; set; }
        public string SyncItemSourceProperty { get; set; }
        public string TargetProperty { get; set; }
        public int? CustomFieldID { get; set; }

        public virtual EFMappedItem MappedItem { get; set; }
    }
}
