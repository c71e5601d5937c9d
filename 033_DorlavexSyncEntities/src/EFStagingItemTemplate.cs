/*
 * Entity Framework entity for a staging item template attached to a sync script, naming a target
 * source and item and carrying the same snapshot and incremental settings as EFItem, so the
 * FlattenedLoadConfigDataExtensions helpers apply to it too.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.StagingItemTemplate")]
    public class EFStagingItemTemplate : IFlattenedLoadConfigData
    {
        public int ID { get; set; }

        public int ScriptID { get; set; }

        [StringLength(100)]
        public string TargetSourceName { get; set; }

        [StringLength(100)]
        public string TargetItemName { get; set; }

        [StringLength(50)]
        public string SnapshotPeriod { get; set; }

        [StringLength(128)]
        public string IncrementalProcessType { get; set; } // ByDate, ByKey, RealTime

        [StringLength(128)]
        public string HwmColumn { get; set; }

        /// <summary>
        /// Unlike EFItem's, this property has no Column attribute, so it maps to a column of its
        /// own name.
        /// </summary>
        public string IncrementalDataColumnNamesJSON { get; set; }

        [StringLength(50)]
        public string SnapshotTimezone { get; set; }

        public int? SnapshotRetentionDays { get; set; }

        public TimeSpan? SnapshotDayEnd { get; set; }

        [ForeignKey("ScriptID")]
        public virtual EFSyncScript SyncScript { get; set; }
    }
}
