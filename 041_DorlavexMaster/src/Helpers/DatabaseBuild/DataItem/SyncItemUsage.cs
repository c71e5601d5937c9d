using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server.ItemData;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    /// <summary>
    /// Groups every project data item usage that resolves to one sync item data source.
    /// </summary>
    public class SyncItemUsage
    {
        private readonly List<ProjectDataItemUsage> _projectDataItemUsage;

        /// <summary>
        /// Fresh per instance, so two usages of the same sync item still differ by this ID.
        /// </summary>
        public Guid InstanceID { get; } = Guid.NewGuid();

        /// <summary>
        /// The syncitem that may have one or many datasources.
        /// To some dataitems this sync item might return all its columns as here and to others
        /// it might return only a few columns.
        /// </summary>
        public ISyncItemDataSource SyncItem { get; }

        /// <summary>
        /// How many dataitems use this sync item.
        /// </summary>
        public int ReferenceCount => _projectDataItemUsage.Sum(usage => usage.ReferenceCount);

        public IEnumerable<DataItems> ProjectDataItems => _projectDataItemUsage.Select(usage => usage.DataItem);

        public SyncItemUsage(ISyncItemDataSource syncItem, IEnumerable<ProjectDataItemUsage> projectDataItems)
        {
            SyncItem = syncItem;
            // Copied to a list so the counts and item lists stay fixed even if the caller's
            // sequence changes.
            _projectDataItemUsage = projectDataItems.ToList();
        }

        public override string ToString()
        {
            return $"[{SyncItem}] used {ReferenceCount} times.";
        }
    }
}
