/*
 * Picks out the project's tracked items that are synced in real time and looks up, once per item,
 * the highest sync row number for each. The item list is rebuilt from the project and the item
 * repository on every read. GetCachedMaxSequence uses it to check the requested ID and to get the
 * object name that the query factory needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Item;
using Shared.Sql.Connection;
using Dorlavex.Sync.Server.ItemData.Statistics;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class RealTimeItemsManager : IRealTimeItemsManager
    {
        /// <summary>
        /// Holds results per item ID, null included, so a null maximum is not queried again;
        /// entries are not tied to a connection or timeout, so the first call's value serves all
        /// later calls.
        /// </summary>
        private IDictionary<int, int?> RealTimeIDToMaxSequenceCache { get; } = new Dictionary<int, int?>();

        public RealTimeItemsManager(
            Project project,
            IItemRepository itemRepository,
            Func<string, IWrappedSqlConnection, IMaxSyncRowNumberQuery> maxSyncRowNumberQueryFactory)
        {
            Project = project ?? throw new ArgumentNullException(nameof(project));
            ItemRepository = itemRepository ?? throw new ArgumentNullException(nameof(itemRepository));
            MaxSyncRowNumberQueryFactory = maxSyncRowNumberQueryFactory ??
                                           throw new ArgumentNullException(nameof(maxSyncRowNumberQueryFactory));
        }

        public bool HasRealTimeSyncItems => RealTimeSyncItems.Any();

        public IEnumerable<EFItem> RealTimeSyncItems
        {
            get
            {
                var itemsListInUse = Project.GetDataItemsInUse().ToList();

                var bfpEnabledStreamItems =
                    Project.Streams.FindAll(s => s.BfpMetadata != null).SelectMany(s => s.DataItems);
                var bfpItemIds = bfpEnabledStreamItems.Select(d => d.id);

                var itemIds = itemsListInUse.Select(i => i.id);
                var trackedItems = ItemRepository.FindManyByID(itemIds);

                // Only in-use items are fetched, so an item in a stream with BFP metadata
                // qualifies only when it is also in use; other items qualify by an
                // IncrementalProcessType of exactly "RealTime".
                return trackedItems.Where(i => bfpItemIds.Contains(i.ID) || i.IncrementalProcessType == "RealTime");
            }
        }

        private IItemRepository ItemRepository { get; }

        private Func<string, IWrappedSqlConnection, IMaxSyncRowNumberQuery> MaxSyncRowNumberQueryFactory { get; }

        private Project Project { get; }

        public int? GetCachedMaxSequence(
            int realTimeItemID,
            IWrappedSqlConnection syncDbConnection,
            TimeSpan? timeout = null)
        {
            if (RealTimeIDToMaxSequenceCache.TryGetValue(realTimeItemID, out var value))
            {
                return value;
            }

            // SingleOrDefault throws if the list holds the ID twice, and an ID not in the list
            // raises InvalidOperationException.
            var item = RealTimeSyncItems.SingleOrDefault(i => i.ID == realTimeItemID);
            if (item == null)
            {
                throw new InvalidOperationException($"Item {realTimeItemID} is not a real time item.");
            }

            var maxSeqQuery = MaxSyncRowNumberQueryFactory(item.ObjectName, syncDbConnection);
            var result = maxSeqQuery.GetValue(timeout);

            RealTimeIDToMaxSequenceCache[realTimeItemID] = result;

            return result;
        }
    }
}
