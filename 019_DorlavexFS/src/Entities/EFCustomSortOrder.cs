/*
 * Maps a row of fs.CustomSortOrder, which holds a sort order string for one dimension of a
 * statement; the statement is identified by StatementID alone, with no navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.CustomSortOrder")]
    public class EFCustomSortOrder
    {
        public int ID { get; set; }

        public int StatementID { get; set; }

        public string DimensionName { get; set; }

        public string SortOrder { get; set; }
    }
}
