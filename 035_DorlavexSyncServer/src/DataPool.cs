/*
 * Loads every item row with its source once, flattens each into a DataPoolItem, and keeps that
 * list as an in-memory snapshot for enumeration and for lookup by item ID or by combined object
 * name. The list and both dictionaries are built lazily on first access, and the dictionaries are
 * built from the list, so one database query serves all three. Later database changes are not seen
 * by the same instance.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Server;

public class DataPool : IDataPool
{
    public DataPool(IDbSet<EFItem> itemDbSet)
    {
        ItemDbSet = itemDbSet;
        LazyAllDataPoolItems = new Lazy<IEnumerable<DataPoolItem>>(GenerateAllDataPoolItems);
        LazyLookUpByID = new Lazy<IDictionary<int, DataPoolItem>>(GenerateLookUpByID);
        LazyLookUpByObjectName = new Lazy<IDictionary<string, DataPoolItem>>(GenerateLookUpByObjectName);
    }

    private IDbSet<EFItem> ItemDbSet { get; }

    private Lazy<IEnumerable<DataPoolItem>> LazyAllDataPoolItems { get; }

    private Lazy<IDictionary<int, DataPoolItem>> LazyLookUpByID { get; }

    private Lazy<IDictionary<string, DataPoolItem>> LazyLookUpByObjectName { get; }

    public Maybe<DataPoolItem> LookUp(int itemID) =>
        LazyLookUpByID.Value.TryGetValue(itemID, out var foundItem) ? foundItem : Maybe.None;

    public Maybe<DataPoolItem> LookUp(string objectName) =>
        LazyLookUpByObjectName.Value.TryGetValue(objectName, out var foundItem) ? foundItem : Maybe.None;

    public IEnumerable<DataPoolItem> AllItems => LazyAllDataPoolItems.Value;

    private IEnumerable<DataPoolItem> GenerateAllDataPoolItems() =>
        ItemDbSet
            .Include(item => item.Source)
            .Select(item => new DataPoolItem
            {
                ItemID = item.ID,
                ItemName = item.Name,
                ItemObjectName = item.Source.Name + "_" + item.Name,
                IsView = item.Type == "View",
                ItemStatus = item.Status,
                SourceID = item.SourceID,
                SourceName = item.Source.Name,
                SourceStatus = item.Source.Status,
                SyncInitiatedBy = item.Source.SyncInitiatedBy
            }).ToList();

    private IDictionary<int, DataPoolItem> GenerateLookUpByID() =>
        LazyAllDataPoolItems.Value.ToDictionary(i => i.ItemID, i => i);

    private IDictionary<string, DataPoolItem> GenerateLookUpByObjectName() =>
        LazyAllDataPoolItems.Value.ToDictionary(i => i.ItemObjectName, i => i);
}
