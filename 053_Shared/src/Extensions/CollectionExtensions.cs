using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The value for the key, or the type's default when the key is absent (or the dictionary is null).
        /// </summary>
        public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null || key == null) return default;
            return dictionary.TryGetValue(key, out var value) ? value : default;
        }

        /// <summary>
        /// Leaves out null elements; stays a query, so a database provider runs the filter.
        /// </summary>
        public static IQueryable<T> WhereNotNull<T>(this IQueryable<T> items) where T : class => items.Where(item => item != null);

        public static void AddIfNotNull<T>(this ICollection<T> collection, T item)
        {
            if (item != null) collection.Add(item);
        }

        public static void AddMany<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }

        /// <summary>
        /// Adds the item unless an equal one is already there.
        /// </summary>
        public static void AddUnique<T>(this ICollection<T> collection, T item)
        {
            if (!collection.Contains(item)) collection.Add(item);
        }

        /// <summary>
        /// Copies every entry of <paramref name="other"/> in, replacing the values of keys already present.
        /// </summary>
        public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
        {
            if (other == null) return;
            foreach (var pair in other) dictionary[pair.Key] = pair.Value;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        /// <summary>
        /// True when both hold the same distinct items, in any order.
        /// </summary>
        public static bool SetEquals<T>(this IEnumerable<T> items, IEnumerable<T> other) => new HashSet<T>(items).SetEquals(other);

        /// <summary>
        /// Selects the value of each item whose selector says to keep it.
        /// </summary>
        public static IEnumerable<TResult> SelectWhere<T, TResult>(this IEnumerable<T> items, Func<T, (bool, TResult)> selector)
        {
            foreach (var item in items)
            {
                var (keep, value) = selector(item);
                if (keep) yield return value;
            }
        }

        /// <summary>
        /// Whether the text is among the values, compared as given (e.g. ignoring case).
        /// </summary>
        public static bool Contains(this IEnumerable<string> values, string value, StringComparison comparison)
        {
            return values.Any(v => string.Equals(v, value, comparison));
        }

        /// <summary>
        /// A table with a column for each public readable property of <typeparamref name="T"/>
        /// (nullable types as their underlying type, null as DBNull) and a row for each item.
        /// </summary>
        public static System.Data.DataTable ToDataTable<T>(this IEnumerable<T> items)
        {
            var properties = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToList();

            var table = new System.Data.DataTable(typeof(T).Name);
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);

            foreach (var item in items)
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());

            return table;
        }

        public static IEnumerable<T> AppendSingle<T>(this IEnumerable<T> items, T item) => items.Concat(new[] { item });

        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> items) => items ?? Enumerable.Empty<T>();

        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> items) => items ?? Enumerable.Empty<T>();

        /// <summary>
        /// The items without the given instance (compared by reference, so equal copies stay).
        /// </summary>
        public static IEnumerable<T> ExceptReference<T>(this IEnumerable<T> items, T item) where T : class =>
            items.Where(i => !ReferenceEquals(i, item));
    
        /// <summary>
        /// Adds every pair to the dictionary; a key already present throws, as Add does.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (var pair in pairs)
            {
                dictionary.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Lets a dictionary entry be taken apart: foreach (var (key, value) in dictionary).
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        /// <summary>
        /// The value under <paramref name="key"/>; when there is none, the factory's value is added under it first.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = valueFactory(key);
                dictionary.Add(key, value);
            }
            return value;
        }

        /// <summary>The page of <paramref name="take"/> items after the first <paramref name="skip"/>.</summary>
        public static IQueryable<T> SkipAndTake<T>(this IQueryable<T> items, int skip, int take) => items.Skip(skip).Take(take);

        /// <summary>
        /// Puts the item in the place of the first item that matches, or appends it when none does.
        /// </summary>
        public static void AddOrReplace<T>(this IList<T> items, T item, Func<T, bool> match)
        {
            for (var index = 0; index < items.Count; index++)
            {
                if (match(items[index]))
                {
                    items[index] = item;
                    return;
                }
            }
            items.Add(item);
        }

        /// <summary>Empties the collection, then adds the items.</summary>
        public static void ClearAndAddMany<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            collection.AddMany(items);
        }

        /// <summary>Adds the item unless one with the same key is there already (the first one stays).</summary>
        public static void AddUniqueBy<T, TKey>(this List<T> items, Func<T, TKey> key, T item)
        {
            var itemKey = key(item);
            if (!items.Any(existing => EqualityComparer<TKey>.Default.Equals(key(existing), itemKey)))
            {
                items.Add(item);
            }
        }

        /// <summary>The value under the key, when there is one.</summary>
        public static CSharpFunctionalExtensions.Maybe<TValue> MaybeGet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? CSharpFunctionalExtensions.Maybe<TValue>.From(value) : CSharpFunctionalExtensions.Maybe<TValue>.None;
    }
}
