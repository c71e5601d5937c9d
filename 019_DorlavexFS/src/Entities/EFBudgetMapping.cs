/*
 * Maps a row of fs.BudgetMapping: a named mapping for one database, with required profit-and-loss
 * and balance-sheet stream names. It owns a set of statistical stream rows, which link back to it
 * through their BudgetMappingID.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.BudgetMapping")]
    public class EFBudgetMapping
    {
        public EFBudgetMapping()
        {
            // Starts as an empty set, so streams can be added to a new mapping without a null
            // check.
            StatisticalStreams = new HashSet<EFBudgetMappingStatisticalStream>();
        }
        public int DatabaseID { get; set; }
        public virtual ICollection<EFBudgetMappingStatisticalStream> StatisticalStreams { get; set; }

        public int ID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(50)]
        public string ProfitAndLossStream { get; set; }

        [Required]
        [StringLength(50)]
        public string BalanceSheetStream { get; set; }
    }
}
