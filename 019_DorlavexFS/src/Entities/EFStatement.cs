/*
 * Maps a row of fs.Statement, the header of a financial statement owned by one database, which
 * owns its detail rows through Details. The create and clone handlers give each new statement a
 * fresh GlobalID. They also give it the TopLevelDimensionGlobalID already used by live statements
 * that name the same top-level dimension in that database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.Statement")]
    public class EFStatement
    {
        public EFStatement()
        {
            Details = new HashSet<EFStatementDetail>();
        }

        public int DatabaseID { get; set; }

        public virtual ICollection<EFStatementDetail> Details { get; set; }

        public int ID { get; set; }

        public Guid GlobalID { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Deleted statements stay in the table with this flag set; queries filter them out, and
        /// the cleanup handler removes them per database.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// New instances start enabled; rows loaded from the database take their stored value
        /// instead.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(50)]
        public string TopLevelDimension { get; set; }

        public Guid TopLevelDimensionGlobalID { get; set; }

        [Required]
        [StringLength(32)]
        public string Type { get; set; }

        public bool UsesExistingTLD { get; set; }
    }
}
