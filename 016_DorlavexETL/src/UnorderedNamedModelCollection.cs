using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.ETL
{
    /// <summary>
    /// Models kept by name, in no particular order; names are unique under NameComparer. Changes
    /// stay in memory until a repository saves the collection: new items (ItemIsNew) are inserted,
    /// modified ones written back, and RemovalTracker gives the stored items that have gone.
    /// </summary>
    public abstract class UnorderedNamedModelCollection<TItem, TName, TId> : IEnumerable<TItem>
    {
        private readonly List<TItem> _items;

        protected UnorderedNamedModelCollection(IEnumerable<TItem> existingItems)
        {
            _items = (existingItems ?? throw new ArgumentNullException(nameof(existingItems))).ToList();
            RemovalTracker = new ItemRemovalTracker(this);
        }

        protected abstract IEqualityComparer<TName> NameComparer { get; }

        protected abstract TId GetId(TItem item);

        protected abstract TName GetName(TItem item);

        /// <summary>
        /// Applies the example's values to the item of that name.
        /// </summary>
        protected abstract void UpdateValues(TName referenceInCollection, TItem example);

        protected abstract bool ItemIsNew(TItem item);

        public IItemRemovalTracker<TItem, TId> RemovalTracker { get; }

        public Maybe<TItem> this[TName name] => GetByName(name);

        public Maybe<TItem> GetByName(TName name) =>
            _items.TryFirst(item => NameComparer.Equals(GetName(item), name));

        /// <summary>
        /// Throws if an item of that name is already in the collection.
        /// </summary>
        public void Add(TItem item)
        {
            if (GetByName(GetName(item)).HasValue)
            {
                throw new InvalidOperationException($"An item named '{GetName(item)}' already exists.");
            }

            _items.Add(item);
        }

        /// <summary>
        /// Updates the item with the example's name (under NameComparer) from the example. Throws
        /// if there is none.
        /// </summary>
        public void UpdateByExample(TItem example)
        {
            var existing = GetByName(GetName(example));
            if (existing.HasNoValue)
            {
                throw new InvalidOperationException($"No item named '{GetName(example)}' exists.");
            }

            UpdateValues(GetName(existing.GetValueOrThrow()), example);
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Remembers the stored items (those not new) and reports the ones no longer in the
        /// collection, matched by id; each call starts again from the items now present.
        /// </summary>
        private class ItemRemovalTracker : IItemRemovalTracker<TItem, TId>
        {
            private readonly UnorderedNamedModelCollection<TItem, TName, TId> _collection;
            private List<TItem> _baseline;

            public ItemRemovalTracker(UnorderedNamedModelCollection<TItem, TName, TId> collection)
            {
                _collection = collection;
                _baseline = collection._items.ToList();
            }

            public IEnumerable<TItem> GetRemovedItems()
            {
                var currentIds = new HashSet<TId>(_collection._items.Select(_collection.GetId));
                var removed = _baseline
                    .Where(item => !_collection.ItemIsNew(item) && !currentIds.Contains(_collection.GetId(item)))
                    .ToList();
                _baseline = _collection._items.ToList();
                return removed;
            }
        }
    }
}
