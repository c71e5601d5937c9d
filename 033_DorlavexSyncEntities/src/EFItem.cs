/*
 * Entity Framework entity for a row of sync.Item, holding an item's SQL, status, and its snapshot
 * and incremental-load settings, plus navigation collections to its columns, logs, parts and view
 * histories. The incremental and snapshot flags are computed by FlattenedLoadConfigDataExtensions,
 * so items and staging templates follow the same rules. The incremental column list is stored as a
 * JSON string that SetIncrementalDataColumnNames writes and
 * GetIncrementalDataColumnNamesAsEnumerable reads back. The NotMapped members are computed on
 * access and are not stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Entities
{
    /// <summary>
    /// Proxy to the sync.Item db table used in the Entity Framework context as a db set
    /// </summary>
    [Table("sync.Item")]
    public class EFItem : IItemEntity, IFlattenedLoadConfigData, IProcessableEntity
    {
        /// <summary>
        /// Starting every child collection empty lets code add columns, logs, parts or histories to
        /// a newly built item without a null check.
        /// </summary>
        public EFItem()
        {
            Columns = new HashSet<Column>();
            ItemLogs = new HashSet<EFItemLog>();
            Parts = new HashSet<EFPart>();
            SyncViewHistories = new HashSet<EFSyncViewHistory>();
        }

        public int ID { get; set; }

        public int SourceID { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        public string SQL { get; set; }

        public bool LooksLikeBudgetData { get; set; }

        [StringLength(50)]
        public string Status { get; set; }

        [StringLength(50)]
        public string SnapshotPeriod { get; set; }

        [StringLength(32)]
        public string Type { get; set; } //View, SplitView

        [StringLength(128)]
        public string IncrementalProcessType { get; set; } // ByDate, ByKey, RealTime

        [StringLength(128)]
        public string HwmColumn { get; set; }

        /// <summary>
        /// Holds the column list as a JSON array string, mapped to the IncrementalDataColumnNames
        /// column; use the Set and Get methods below rather than editing it by hand.
        /// </summary>
        [Column("IncrementalDataColumnNames")]
        public string IncrementalDataColumnNamesJSON { get; set; }

        [Column("ClientMetadata")]
        public string ClientMetadataJSON { get; set; }

        [StringLength(50)]
        public string SnapshotTimezone { get; set; }

        public int? SnapshotRetentionDays { get; set; }

        public DateTime? LastSyncProcess { get; set; }

        public virtual ICollection<Column> Columns { get; set; }

        public virtual EFSource Source { get; set; }

        public virtual ICollection<EFItemLog> ItemLogs { get; set; }

        public virtual ICollection<EFPart> Parts { get; set; }

        public virtual ICollection<EFSyncViewHistory> SyncViewHistories { get; set; }

        public TimeSpan? SnapshotDayEnd { get; set; }

        public long? CurrentPartsVersion { get; set; }

        public long? LastCompletedPartsVersion { get; set; }

        public int? AppGeneratedDataId { get; set; }
        /// <summary>
        /// The flags below delegate to the shared extension methods, which blank-check or compare
        /// IncrementalProcessType and SnapshotPeriod as exact, case-sensitive strings.
        /// </summary>
        [NotMapped]
        public bool IsIncremental => FlattenedLoadConfigDataExtensions.IsIncremental(this);
        [NotMapped]
        public bool IsIncrementalByDate => FlattenedLoadConfigDataExtensions.IsIncrementalByDate(this);
        [NotMapped]
        public bool IsIncrementalByKey => FlattenedLoadConfigDataExtensions.IsIncrementalByKey(this);
        [NotMapped]
        public bool IsIncrementalByKeyOrRealTime => FlattenedLoadConfigDataExtensions.IsIncrementalByKeyOrRealTime(this);
        [NotMapped]
        public bool IsRealTime => FlattenedLoadConfigDataExtensions.IsRealTime(this);
        [NotMapped]
        public bool IsSnapshot => FlattenedLoadConfigDataExtensions.IsSnapshot(this);
        /// <summary>
        /// Exact, case-sensitive match on Type; a null or differently cased Type makes both
        /// IsSplitView and IsView false.
        /// </summary>
        [NotMapped]
        public bool IsSplitView => Type == "SplitView";
        [NotMapped]
        public bool IsView => Type == "View";
        [NotMapped]
        public bool IsAppGenerated => AppGeneratedDataId != null;

        /// <summary>
        /// Name of the wrangled table or view that we end up to act on
        /// </summary>
        [NotMapped]
        public string ObjectName => Source.Name + "_" + Name;

        /// <summary>
        /// Returns the distinct names parsed from IncrementalDataColumnNamesJSON, or an empty
        /// sequence when it is blank.
        /// </summary>
        public IEnumerable<string> GetIncrementalDataColumnNamesAsEnumerable()
        {
            return FlattenedLoadConfigDataExtensions.GetIncrementalDataColumnNamesAsEnumerable(this);
        }

        public void SetIncrementalDataColumnNames(List<string> incrementalColumnNames)
        {
            var json = JsonConvert.SerializeObject(incrementalColumnNames); //store it "as-is" by hammering the JSON back

            IncrementalDataColumnNamesJSON = json;
        }

        /// <summary>
        /// Convenience overload: SetIncrementalDataColumnNames("Date", "Id") stores ["Date","Id"],
        /// and calling it with no names stores [].
        /// </summary>
        public void SetIncrementalDataColumnNames(params string[] incrementalColumnNames)
        {
            SetIncrementalDataColumnNames(incrementalColumnNames.ToList());
        } 
    }
}
