/*
 * Maps a row of fs.FinancialYearBand, which records, for one database, the date at which a
 * financial year band ends.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.FinancialYearBand")]
    public class EFFinancialYearBand
    {
        public int ID { get; set; }

        public int DatabaseID { get; set; }

        public DateTime EndAt { get; set; }
    }
}
