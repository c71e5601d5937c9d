using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shared.Helpers;

namespace Dorlavex.Master
{
    /// <summary>
    /// An ordered collection of named, identified models (sources, post-sync actions, connector
    /// parameters). The subclasses say how items are matched by ID and by name and what may be
    /// added; a clash is raised as an InvalidOperationException with the subclass's message.
    /// </summary>
    public abstract class NamedModelCollection<T> : IEnumerable<T> where T : class
    {
        protected List<T> _items = new List<T>();

        public void Clear() => _items.Clear();

        protected abstract int IndexById(T item);

        protected abstract int IndexByName(T item);

        protected abstract bool ItemIsNew(T item);

        protected abstract bool ItemCanBeAddedToCollection(T item);

        protected abstract string GetAddExceptionMessage(T item);

        protected abstract string GetUpdateExceptionMessage(T item);

        protected abstract void UpdateValues(int index, T item);

        public int Count => _items.Count;

        public int IndexOf(T item) => item == null ? -1 : _items.IndexOf(item);

        public T this[int index] => _items[index];

        public void Add(T item)
        {
            if (!ItemCanBeAddedToCollection(item))
            {
                throw new InvalidOperationException(GetAddExceptionMessage(item));
            }

            _items.Add(item);
        }

        public void Insert(int index, T item)
        {
            if (!ItemCanBeAddedToCollection(item))
            {
                throw new InvalidOperationException(GetAddExceptionMessage(item));
            }

            _items.Insert(index, item);
        }

        public void RemoveAt(int index) => _items.RemoveAt(index);

        /// <summary>
        /// Throws when the item is not in the collection.
        /// </summary>
        public void Remove(T item)
        {
            if (!_items.Remove(item))
            {
                throw new InvalidOperationException("The item to remove is not in the collection.");
            }
        }

        /// <summary>
        /// The items of one page, in collection order; a Take of zero means the rest of the items.
        /// </summary>
        public IEnumerable<T> Paginate(PageRequest pageRequest)
        {
            var page = _items.Skip(pageRequest.Skip);
            return pageRequest.Take > 0 ? page.Take(pageRequest.Take).ToList() : page.ToList();
        }

        /// <summary>
        /// A new item, or one whose ID is not in the collection, is added. Otherwise the item with
        /// its ID takes its values, unless another item already has its name.
        /// </summary>
        public void AddOrUpdate(T item)
        {
            int index = ItemIsNew(item) ? -1 : IndexById(item);
            if (index == -1)
            {
                Add(item);
                return;
            }

            int nameIndex = IndexByName(item);
            if (nameIndex != -1 && nameIndex != index)
            {
                throw new InvalidOperationException(GetUpdateExceptionMessage(item));
            }

            UpdateValues(index, item);
        }

        /// <summary>
        /// Moves the item by the displacement (1 = one place later, -1 = one place earlier),
        /// stopping at either end; an item not in the collection is left alone.
        /// </summary>
        public void Move(T item, int displacement)
        {
            int currentIndex = IndexOf(item);
            if (currentIndex == -1)
            {
                return;
            }

            int computedIndex = Math.Min(Math.Max(currentIndex + displacement, 0), _items.Count - 1);
            if (computedIndex == currentIndex)
            {
                return;
            }

            _items.RemoveAt(currentIndex);
            _items.Insert(computedIndex, item);
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
