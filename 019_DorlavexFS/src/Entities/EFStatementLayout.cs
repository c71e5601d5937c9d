/*
 * Maps a row of fs.StatementLayout, a named layout with column and view text, an optional
 * statement type and a version number.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.StatementLayout")]
    public class EFStatementLayout
    {
        public int ID { get; set; }

        /// <summary>
        /// Nullable, so a layout may exist without belonging to any database.
        /// </summary>
        public int? DatabaseID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        public string Columns { get; set; }

        public string View { get; set; }

        [StringLength(50)]
        public string StatementType { get; set; }

        public int Version { get; set; }
    }
}
