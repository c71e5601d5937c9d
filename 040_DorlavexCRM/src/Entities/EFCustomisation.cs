using System.Collections.Generic;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [CustomTable] table: one custom table (TableName, e.g. Custom_7) whose rows
    /// hang off an entity of type RelatedEntity through the RelatedIDColumn column. Name is
    /// stored in the Title column.
    /// </summary>
    public class EFCustomisation
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string RelatedEntity { get; set; }
        public string Type { get; set; }
        public bool IsEditable { get; set; }
        public string TableName { get; set; }
        public string RelatedIDColumn { get; set; }

        public virtual ICollection<EFCustomField> CustomFields { get; set; } = new HashSet<EFCustomField>();
    }
}
