/*
 * Brings project data items back in line with sync items in three passes, each writing sync values
 * into the project items. Items are first paired by case-insensitive table name to copy the sync
 * ID, then paired by ID to copy source IDs and names. The ID pass must run first, since the ID
 * join is enumerated later and sees the rewritten IDs. The result says whether any pass changed
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.SyncModels;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public static class ProjectRepairExtensions
    {
        internal static bool RepairProjectIDsAndNames(this IEnumerable<DataItems> projectItems,
            IEnumerable<SyncItem> syncItems)
        {
            var itemCollections = (projectItems, syncItems);

            var repairedProjectItemIdsWithNameMatch = itemCollections
                .FindMatches(pi => pi.tableName.ToLowerInvariant(), si => si.ObjectName.ToLowerInvariant())
                .Where(match => match.ProjectDataItem.id != match.SyncItem.ItemID)
                .UpdateFromSyncToProject((pi, si) => pi.id = si.ItemID)
                .Any();


            var itemPairWithoutIdMatch = itemCollections
                .FindMatches(pi => pi.id, si => si.ItemID);

            // itemPairWithoutIdMatch is a lazy join, so it runs again here and in the name pass
            // below; the sourceID writes leave its pairs unchanged because it joins on id.
            var repairedProjectItemIdsWithoutNameMatch = itemPairWithoutIdMatch
                .Where(match => match.ProjectDataItem.sourceID != match.SyncItem.SourceID)
                .UpdateFromSyncToProject((pi, si) => pi.sourceID = si.SourceID)
                .Any();

            // tableName is sourceName + "_" + name, as a sync item's ObjectName is its source's and
            // its own name, so both are taken and a repaired item matches on the next run.
            var repairedProjectItemNames = itemPairWithoutIdMatch
                .Where(match => match.ProjectDataItem.tableName != match.SyncItem.ObjectName)
                .UpdateFromSyncToProject((pi, si) =>
                {
                    pi.sourceName = si.SourceName;
                    pi.name = si.ItemName;
                })
                .Any();


            return repairedProjectItemIdsWithNameMatch || repairedProjectItemIdsWithoutNameMatch ||
                   repairedProjectItemNames;
        }

        /// <summary>
        /// Wraps Enumerable.Join, yielding one tuple per pairing with equal keys, so a key shared
        /// by two sync items updates one project item twice and the later sync item wins.
        /// </summary>
        private static IEnumerable<(DataItems ProjectDataItem, SyncItem SyncItem)>
            FindMatches<TKey>(this (
                IEnumerable<DataItems> projectItemCollection,
                IEnumerable<SyncItem> syncItemCollection)
                itemCollections,
                Func<DataItems, TKey> projectItemKeySelector,
                Func<SyncItem, TKey> syncItemKeySelector) =>
            itemCollections.projectItemCollection.Join(
                itemCollections.syncItemCollection,
                projectItemKeySelector,
                syncItemKeySelector,
                (pi, si) => (pi, si));

        private static IEnumerable<(DataItems ProjectDataItem, SyncItem SyncItem)> UpdateFromSyncToProject(
            this IEnumerable<(DataItems ProjectDataItem, SyncItem SyncItem)> itemPairs,
            Action<DataItems, SyncItem> update)
        {
            // Materialising first makes every update run before the caller's Any, which on a lazy
            // loop would stop after the first pair; the returned list lets Any report whether any
            // pair was updated.
            var itemPairsList = itemPairs.ToList();
            foreach (var (projectDataItem, syncItem) in itemPairsList)
            {
                update(projectDataItem, syncItem);
            }

            return itemPairsList;
        }
    }
}
