/*
 * Holds up to a fixed number of entries and, once full, makes room for a new key by evicting one
 * picked at random. The dictionary holds the values, and the key list mirrors its keys so that a
 * random index can be drawn directly. Every read and write goes through Locked, which takes the
 * lock only when the cache was built thread-safe.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Shared.Cache
{
    /// <summary>
    /// A cache of at most <c>capacity</c> entries; when full, putting a new key evicts a randomly
    /// chosen entry. With <c>threadSafe</c> every call takes a lock.
    /// </summary>
    public class RandomReplacementCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
        private readonly List<TKey> _keys = new List<TKey>();
        private readonly Random _random = new Random();
        private readonly object _lock = new object();

        public RandomReplacementCache(int capacity, bool threadSafe)
        {
            if (capacity <= 0) throw new ArgumentOutOfRangeException(nameof(capacity));
            Capacity = capacity;
            ThreadSafe = threadSafe;
        }

        public int Capacity { get; }
        public bool ThreadSafe { get; }

        public int Count => Locked(() => _values.Count);

        public Maybe<TValue> Get(TKey key)
        {
            return Locked(() => _values.TryGetValue(key, out var value) ? Maybe<TValue>.From(value) : Maybe<TValue>.None);
        }

        public void Put(TKey key, TValue value)
        {
            Locked(() =>
            {
                // An existing key is overwritten in place and never causes an eviction, so the key
                // list is left unchanged.
                if (_values.ContainsKey(key))
                {
                    _values[key] = value;
                    // Locked needs a Func, so the 0 is returned only to satisfy its signature.
                    return 0;
                }

                if (_values.Count >= Capacity)
                {
                    // Swap-remove keeps the list dense. With keys [a, b, c] and index 0, a leaves
                    // the dictionary, c moves to slot 0, and the list becomes [c, b].
                    var index = _random.Next(_keys.Count);
                    _values.Remove(_keys[index]);
                    _keys[index] = _keys[_keys.Count - 1];
                    _keys.RemoveAt(_keys.Count - 1);
                }

                _values.Add(key, value);
                _keys.Add(key);
                return 0;
            });
        }

        private T Locked<T>(Func<T> action)
        {
            if (!ThreadSafe) return action();
            lock (_lock) return action();
        }
    }
}
