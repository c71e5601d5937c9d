/*
 * Creates or refreshes a SQL view item in the sync store from a solution template and rebuilds its
 * database view. The first Apply finds the source by name and then the item by name within that
 * source. A missing item is created as a view and saved before the build, while an existing one
 * goes through the second Apply. A failed rebuild is logged and the solution carries on.
 */
using NLog;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using Newtonsoft.Json;
using System;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Master.Models.Solutions
{
    public class SyncView
    {
        [JsonIgnore]
        public SyncSource SyncSource { get; set; } = new SyncSource();

        public string Name { get; set; }

        public string SQL { get; set; }

        /// <summary>
        /// SyncSource itself is not serialized, so its name travels in JSON through this property.
        /// </summary>
        public string DateSourceName
        {
            get { return SyncSource.Name; }
            set { SyncSource.Name = value; }
        }

        internal void Apply(IDatabaseBuildFlagManager databaseBuildFlagManager, ISyncEntities syncEntities, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository)
        {
            var itemName = Name;
            var sql = SQL;
            var source = syncEntities.EFSources.FirstOrDefault(x => x.Name == SyncSource.Name);
            var syncItem = syncEntities.EFItems.FirstOrDefault(item => item.Name == itemName && item.Source.Name == source.Name);
            if (syncItem == null)
            {
                var newSyncItem = new EFItem();
                newSyncItem.CopyProperties(this);
                newSyncItem.Source = source;
                newSyncItem.Type = "View";
                syncEntities.EFItems.Add(newSyncItem);
                // A new item has no database ID until it is saved, so it is saved before the view
                // is built.
                syncEntities.SaveChanges();
                TryCreateSyncItemView(newSyncItem, syncItemDatabaseObjectRepository, databaseBuildFlagManager);
            }
            else
            {
                Apply(syncItem, syncItemDatabaseObjectRepository, databaseBuildFlagManager);
            }
            // This save persists the properties that the second Apply copied onto an existing
            // item.
            syncEntities.SaveChanges();
        }

        internal void Apply(EFItem syncItem, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, IDatabaseBuildFlagManager databaseBuildFlagManager)
        {
            // Items that are not views are left as they are, neither updated nor rebuilt.
            if (!syncItem.IsView) { return; }
            syncItem.CopyProperties(this);
            TryCreateSyncItemView(syncItem, syncItemDatabaseObjectRepository, databaseBuildFlagManager);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private void TryCreateSyncItemView(EFItem syncItem, ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, IDatabaseBuildFlagManager databaseBuildFlagManager)
        {
            try
            {
                // The build flag is set for all databases only after the view has been recreated.
                // An exception skips the flag and is logged as a warning, not rethrown.
                syncItemDatabaseObjectRepository.RecreateUnderlyingView(syncItem.ID);
                databaseBuildFlagManager.SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.SyncViewUpdated);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to recreate Sync View {itemID} ({itemObjectName}) in solution.", syncItem.ID, syncItem.ObjectName);
            }
        }
    }
}
