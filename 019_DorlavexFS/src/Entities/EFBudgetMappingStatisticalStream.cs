/*
 * Maps a row of fs.BudgetMappingStatisticalStream, which pairs a statistical stream with its
 * variance stream under one budget mapping.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.BudgetMappingStatisticalStream")]
    public class EFBudgetMappingStatisticalStream
    {
        public int ID { get; set; }
        public virtual EFBudgetMapping BudgetMapping { get; set; }

        /// <summary>
        /// Foreign key for BudgetMapping; by Entity Framework naming convention, the two describe
        /// the same link.
        /// </summary>
        public int BudgetMappingID { get; set; }

        [Required]
        [StringLength(50)]
        public string StatisticalStream { get; set; }

        [Required]
        [StringLength(50)]
        public string StatisticalVarianceStream { get; set; }
    }
}
