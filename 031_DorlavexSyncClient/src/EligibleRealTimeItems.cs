/*
 * Turns the enabled real-time items configured on the client into the matching server items that
 * may be synced. Each client item is matched by name against the server items for the current
 * source. A match is yielded only if it passes the optional "used by a database" filter and is in
 * Available status. Every skipped item is logged along with its reason.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class EligibleRealTimeItems : IEnumerable<ItemDto>
    {
        public EligibleRealTimeItems(IEnumerable<ItemDto> enabledRealTimeClientItems, IEnumerable<ItemDto> serverItemsForCurrentSource, ILogger logger, bool onlySyncItemsUsedByDatabases = false, IEnumerable<ItemDto> serverItemsUsedByDatabases = null)
        {
            EnabledRealTimeClientItems = enabledRealTimeClientItems ?? throw new ArgumentNullException("enabledRealTimeClientItems");
            ServerItemsForCurrentSource = serverItemsForCurrentSource ?? throw new ArgumentNullException("serverItemsForCurrentSource");
            Logger = logger ?? throw new ArgumentNullException("logger");
            // Callers must pre-filter the input, because a single disabled or non-"RealTime" item
            // rejects the whole collection.
            if (EnabledRealTimeClientItems.Any(i => i.IsDisabled || i.IncrementalProcessType != "RealTime"))
                throw new ArgumentException("enabledRealTimeClientItems must be a collection of enabled real time items.");
            OnlySyncItemsUsedByDatabases = onlySyncItemsUsedByDatabases; 
            // A null list becomes empty, so when OnlySyncItemsUsedByDatabases is true and no list
            // is given, every matched item is skipped.
            ServerItemsUsedByDatabases = serverItemsUsedByDatabases ?? new List<ItemDto>();
        }

        private IEnumerable<ItemDto> EnabledRealTimeClientItems { get; }
        private ILogger Logger { get; }
        private bool OnlySyncItemsUsedByDatabases { get; }
        private IEnumerable<ItemDto> ServerItemsForCurrentSource { get; }
        private IEnumerable<ItemDto> ServerItemsUsedByDatabases { get; }

        /// <summary>
        /// This is an iterator, so the filtering and its log lines run again each time the sequence
        /// is enumerated, not at construction.
        /// </summary>
        public IEnumerator<ItemDto> GetEnumerator()
        {
            if (!EnabledRealTimeClientItems.Any()) 
            {
                Logger.Info("There are no enabled real time items."); 
            } 
            else 
            {
                foreach (var clientItem in EnabledRealTimeClientItems)
                {
                    // SingleOrDefault throws if the server list holds two items with the same
                    // name.
                    var serverItem = ServerItemsForCurrentSource.SingleOrDefault(si => si.Name == clientItem.Name);
                    if (serverItem == null)
                    {
                        Logger.Info("The Item '" + clientItem.Name + "' has been skipped due to it not having been created via a batch run first.");
                    }
                    else if (OnlySyncItemsUsedByDatabases && !ServerItemsUsedByDatabases.Any(si => si.Name == serverItem.Name)) 
                    {
                        Logger.Info("The Item '" + serverItem.Name + "' has been skipped as it is not used by any database.");
                    } 
                    else 
                    {
                        if (serverItem.Status != "Available")
                        {
                            Logger.Info("The Item '" + serverItem.Name + "' has been skipped due to its status not being 'Available'.");
                        }
                        else
                        {
                            // The server's copy is yielded, not the client item, so callers see
                            // the server-side status and fields.
                            yield return serverItem;
                        }
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
