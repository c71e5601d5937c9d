/*
 * Maps a row of fs.StatementDetail, one line of a statement, placed by Sequence and tied to its
 * statement through StatementID and the Statement navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.StatementDetail")]
    public class EFStatementDetail
    {
        /// <summary>
        /// Optional, up to 256 characters; the Required and StringLength limits in this class are
        /// checked by Entity Framework validation when changes are saved.
        /// </summary>
        [StringLength(256)]
        public string Expression { get; set; }

        [StringLength(30)]
        public string Format { get; set; }

        public int ID { get; set; }

        [Required]
        [StringLength(32)]
        public string Identifier { get; set; }

        public bool IsRevenue { get; set; }

        public bool IsSignFlipped { get; set; }

        public bool LowerIsBetter { get; set; }

        public bool IsEquity { get; set; }
        public bool IsHidden { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        public int Sequence { get; set; }

        public virtual EFStatement Statement { get; set; }

        public int StatementID { get; set; }

        [Required]
        [StringLength(32)]
        public string Type { get; set; }
    }
}
