/*
 * Contract for a synced item: it joins the flattened load settings and the processable ID, name
 * and status with columns, source link, sync-mode flags, parts version and last-sync time.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Sync.Entities
{
    public interface IItemEntity : IFlattenedLoadConfigData, IProcessableEntity
    {
        ICollection<Column> Columns { get; }
        long? CurrentPartsVersion { get; set; }
        bool IsIncremental { get; }
        bool IsIncrementalByDate { get; }
        bool IsIncrementalByKey { get; }
        bool IsIncrementalByKeyOrRealTime { get; }
        bool IsRealTime { get; }
        bool IsSnapshot { get; }
        DateTime? LastSyncProcess { get; set; }
        string ObjectName { get; }
        EFSource Source { get; set; }
        int SourceID { get; }

        IEnumerable<string> GetIncrementalDataColumnNamesAsEnumerable();
    }
}
