/*
 * Entity Framework entity for a row of sync.Column: one named, typed column belonging to an item,
 * linked back to its EFItem through ItemID and the Item navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.Column")]
    public class Column : IColumnContract
    {
        public int ID { get; set; }

        public int ItemID { get; set; }

        [Required]
        [StringLength(128)]
        public string Name { get; set; }

        [Required]
        [StringLength(50)]
        public string Type { get; set; }

        [StringLength(50)]
        public string UserDefinedType { get; set; }

        public virtual EFItem Item { get; set; }
    }
}
