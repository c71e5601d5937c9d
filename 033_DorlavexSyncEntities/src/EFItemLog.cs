/*
 * Entity Framework entity for a row of sync.ItemLog: one item's entry within a source log run,
 * with status, start and optional end time, message, optional warning, column and row counts, and
 * the parts version, linked to EFItem and EFSourceLog.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.ItemLog")]
    public class EFItemLog
    {
        public int ID { get; set; }

        public int SourceLogID { get; set; }

        public int ItemID { get; set; }

        [StringLength(50)]
        public string Status { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Message { get; set; }

        public int? WarningCount { get; set; }

        public int? ColumnCount { get; set; }
        public int? RowCount { get; set; }

        public virtual EFItem Item { get; set; }

        public virtual EFSourceLog SourceLog { get; set; }

        public long? PartsVersion { get; set; }
    }
}
