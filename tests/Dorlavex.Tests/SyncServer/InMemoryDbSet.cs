/*
 * An in-memory IDbSet over an observable list; LINQ queries run as LINQ to Objects, and Find
 * matches entities by their ID property through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Dorlavex.Tests.SyncServer
{
    /// <summary>
    /// An IDbSet over a list, found by its ID property, so handlers can run without a database.
    /// </summary>
    internal class InMemoryDbSet<T> : IDbSet<T> where T : class
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();

        public InMemoryDbSet(params T[] items)
        {
            foreach (var item in items) _items.Add(item);
        }

        /// <summary>
        /// T needs a public ID property, and exactly one key value must be passed. Values are
        /// compared as boxed objects, so an int 5 does not find a long ID of 5. Two items sharing
        /// an ID make SingleOrDefault throw.
        /// </summary>
        public T Find(params object[] keyValues) =>
            _items.SingleOrDefault(item => Equals(typeof(T).GetProperty("ID").GetValue(item), keyValues.Single()));

        public T Add(T entity) { _items.Add(entity); return entity; }
        public T Remove(T entity) { _items.Remove(entity); return entity; }
        /// <summary>
        /// Attach also adds the entity, so it becomes findable.
        /// </summary>
        public T Attach(T entity) => Add(entity);
        /// <summary>
        /// A created entity is not added to the set.
        /// </summary>
        public T Create() => Activator.CreateInstance<T>();
        public TDerived Create<TDerived>() where TDerived : class, T => Activator.CreateInstance<TDerived>();
        public ObservableCollection<T> Local => _items;

        public Type ElementType => typeof(T);
        /// <summary>
        /// Each call wraps the current list, so a query sees entities added up to the point it
        /// runs.
        /// </summary>
        public Expression Expression => _items.AsQueryable().Expression;
        public IQueryProvider Provider => _items.AsQueryable().Provider;
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
