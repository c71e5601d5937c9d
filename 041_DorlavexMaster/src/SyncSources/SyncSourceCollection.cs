using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Shared.Validation;

namespace Dorlavex.Master.SyncSources;

/// <summary>
///     Represents a collection of syncing sources.
/// </summary>
public sealed class SyncSourceCollection : NamedModelCollection<SyncSource>
{
    /// <summary>
    /// Names are matched through this comparer in the indexer and ContainsKey, so uniqueness checks
    /// follow its notion of equality rather than plain string equality.
    /// </summary>
    private SyncSourceNameComparer _sourceNameComparer = new SyncSourceNameComparer();

    /// <summary>
    ///     Finds first source with a matching <see cref="SyncSourceName"/> within the collection if it exists, otherwise returns null.
    /// </summary>
    public SyncSource this[SyncSourceName key]
        => _items.FirstOrDefault(p => _sourceNameComparer.Equals(p.Name, key));

    /// <summary>
    ///     Finds first source with a matching <see cref="SyncSourceId"/> within the collection if it exists, otherwise returns null.
    /// </summary>
    public SyncSource this[SyncSourceId id]
        => _items.FirstOrDefault(p => p.ID == id);

    protected override int IndexById(SyncSource item) => IndexOfId(item.ID);

    /// <summary>
    ///     Gets the index of an item in the collection if found, otherwise returns -1.
    /// </summary>
    /// <param name="id">Unique ID of the source (should be a valid ID via the validation methods).</param>
    /// <remarks>Alternative to calling <see cref="IndexById(SyncSource)"/></remarks>
    public int IndexOfId(SyncSourceId id) => IndexOf(_items.FirstOrDefault(p => p.ID == id));

    protected override int IndexByName(SyncSource item) => IndexOf(this[item.Name]);

    /// <summary>
    /// A source whose ID is still None has not been saved yet, so its ID cannot clash with any
    /// stored ID.
    /// </summary>
    protected override bool ItemIsNew(SyncSource item) => item.ID == SyncSourceId.None;

    /// <summary>
    /// A new source with ID None skips the ID check, so several unsaved sources can coexist as long
    /// as their names differ. Every template on its actions must also avoid any target already used
    /// in the collection.
    /// </summary>
    protected override bool ItemCanBeAddedToCollection(SyncSource item)
        => !ContainsKey(item.Name)
           && (item.ID == SyncSourceId.None || !ContainsId(item.ID))
           && item.Actions.All(a => a.StagingItemTemplate.HasNoValue || TemplateCanBeAdded(a.StagingItemTemplate.Value));

    protected override string GetAddExceptionMessage(SyncSource item)
        => $"Cannot add a source with a duplicate ID or name ({item.ID}: '{item.Name}'), or with a post sync action using a target source/item combination that already exists.";

    protected override string GetUpdateExceptionMessage(SyncSource item)
        => $"Cannot update a source in a way that would result in a duplicate ID or name ({item.ID}: '{item.Name}').";

    /// <summary>
    /// Only the actions are copied onto the stored item. Name, ID and Type on the stored source are
    /// left as they were.
    /// </summary>
    protected override void UpdateValues(int index, SyncSource item)
    {
        _items[index].Actions = item.Actions;
    }

    /// <summary>
    ///     Checks if one or more sources in the collection have a matching <see cref="SyncSourceId"/>.
    /// </summary>
    public bool ContainsId(SyncSourceId id) => _items.Any(p => p.ID == id);

    /// <summary>
    ///     Checks if a source with a matching <see cref="SyncSourceName"/> is contained within the collection.
    /// </summary>
    public bool ContainsKey(SyncSourceName key) => _items.Any(p => _sourceNameComparer.Equals(p.Name, key));

    /// <summary>
    ///     Checks whether this <see cref="StagingItemTemplate"/>(/target) can be added to this collection without causing an
    ///     unresolvable clash by attempting to update the same existing item as another source in the collection.
    /// </summary>
    public bool TemplateCanBeAdded(StagingItemTemplate template) => !(_items
        .SelectMany(ss => ss.Actions)
        .Select(a => a.StagingItemTemplate)
        .Where(t => t.HasValue)
        .Any(t => PostSyncActions.PostSyncActionMap.TargetsSameItemAndSource(t.Value, template)));

    /// <summary>
    ///     Remove the <see cref="SyncSource"/> in the collection (if present).
    /// </summary>
    public bool Remove(SyncSourceName key)
    {
        int index = IndexOf(this[key]);

        if (index != -1)
        {
            RemoveAt(index);
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Attempt to update a <see cref="SyncSource"/> already in this collection with new settings.<br/>
    ///     The source ID must already exist in the collection.
    /// </summary>
    /// <remarks>The <see cref="SyncSource.Type"/> and <see cref="SyncSource.Name"/> properties will be ignored.</remarks>
    public Result<SyncSourceCollection, MessageCollection> UpdateSource(SyncSource source)
    {
        // The indexer returns null for an unknown ID, so the Name comparison below would throw if
        // the ID is not already in the collection.
        SyncSource originalSourceWithMatchingId = this[source.ID];
        List<Message> sourceErrors = new();

        //Keeping the Name and Type unchanged means we can assume any new added sources have a matching template and items are valid references:
        if (originalSourceWithMatchingId.Name != source.Name)
        {
            sourceErrors.Add(new Message(nameof(source.Name), "CANNOT_BE_UPDATED"));
        }
        if (originalSourceWithMatchingId.Type != source.Type)
        {
            sourceErrors.Add(new Message(nameof(source.Type), "CANNOT_BE_UPDATED"));
        }

        // Name and Type errors are returned together before any change is attempted, so a rejected
        // update leaves the collection untouched.
        if (sourceErrors.Any())
        {
            return new MessageCollection(sourceErrors);
        }

        try
        {
            // A uniqueness clash raised as InvalidOperationException is reported as NOT_UNIQUE on
            // Name, whichever rule was actually broken.
            AddOrUpdate(source);
        }
        catch (InvalidOperationException)
        {
            return new MessageCollection(new Message(nameof(source.Name), "NOT_UNIQUE"));
        }

        return this;
    }
}
