using System;
using System.Collections.Generic;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [MappedItem] table: a sync item (SyncSource, SyncItem) whose rows update
    /// contact rows of the given Type, in Sequence order.
    /// </summary>
    public class EFMappedItem
    {
        public int ID { get; set; }
        public string Type { get; set; }
        public string SyncSource { get; set; }
        public string SyncItem { get; set; }
        public int Sequence { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }

        public virtual ICollection<EFPropertyMapping> PropertyMappings { get; set; } = new HashSet<EFPropertyMapping>();
    }
}
