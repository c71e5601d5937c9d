using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cache;

namespace Shared.Cache
{
    /// <summary>
    /// The in-process <see cref="ICacheCore"/>. Caches built with the same cache ID share their
    /// entries (for the life of the process); expired entries are removed as a region is used.
    /// </summary>
    public class CacheCore : ICacheCore
    {
        private const string DefaultRegion = "";

        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Region>> s_caches = new ConcurrentDictionary<string, ConcurrentDictionary<string, Region>>();

        public CacheCore(string cacheID)
        {
            CacheID = cacheID ?? string.Empty;
            Regions = s_caches.GetOrAdd(CacheID, _ => new ConcurrentDictionary<string, Region>());
        }

        public string CacheID { get; }

        private ConcurrentDictionary<string, Region> Regions { get; }

        /// <summary>
        /// The clock used for expiry; replaceable for tests.
        /// </summary>
        protected virtual DateTime UtcNow => DateTime.UtcNow;

        private Region GetRegion(StoragePolicy policy) => Regions.GetOrAdd(policy?.RegionName ?? DefaultRegion, _ => new Region());

        public T Retrieve<T>(string key, StoragePolicy policy = null, string version = null)
        {
            return TryRetrieve(key, policy, version, out T value) ? value : default;
        }

        private bool TryRetrieve<T>(string key, StoragePolicy policy, string version, out T value)
        {
            var region = GetRegion(policy);
            var now = UtcNow;
            region.RemoveExpired(policy, now);

            if (region.Entries.TryGetValue(key, out var entry) && entry.Version == version && entry.Value is T typed)
            {
                entry.LastAccessed = now;
                value = typed;
                return true;
            }

            if (entry != null && entry.Value == null && entry.Version == version && !typeof(T).IsValueType)
            {
                entry.LastAccessed = now;
                value = default;
                return true;
            }

            value = default;
            return false;
        }

        public void Store<T>(string key, T value, StoragePolicy policy = null, string version = null)
        {
            var region = GetRegion(policy);
            var now = UtcNow;
            region.Entries[key] = new Entry(value, version, now);
            region.RemoveExpired(policy, now);
        }

        public void Remove(string key, StoragePolicy policy = null)
        {
            GetRegion(policy).Entries.TryRemove(key, out _);
        }

        public void ClearRegion(string regionName)
        {
            if (Regions.TryGetValue(regionName ?? DefaultRegion, out var region))
                region.Entries.Clear();
        }

        /// <summary>
        /// Empties every region of this cache (and so of every cache built with the same ID).
        /// </summary>
        public void Clear()
        {
            foreach (var region in Regions.Values)
                region.Entries.Clear();
        }

        public T RetrieveOrGenerateValue<T>(string key, Func<T> generator, string version = null, bool storeNullValue = false, CachePolicy cachePolicy = CachePolicy.Allow, StoragePolicy policy = null)
        {
            if (cachePolicy == CachePolicy.Bypass || cachePolicy == CachePolicy.Off)
                return generator();

            if (cachePolicy != CachePolicy.Refresh && TryRetrieve(key, policy, version, out T cached))
                return cached;

            var region = GetRegion(policy);
            var generationLock = region.GenerationLocks.GetOrAdd(key, _ => new object());
            lock (generationLock)
            {
                // Another caller may have generated it while this one waited.
                if (cachePolicy != CachePolicy.Refresh && TryRetrieve(key, policy, version, out cached))
                    return cached;

                var value = generator();
                if (value != null || storeNullValue)
                    Store(key, value, policy, version);
                return value;
            }
        }

        /// <summary>
        /// A snapshot of every entry in this cache (by region and key, with its version), for
        /// <see cref="AddDictionaryValues"/> to copy into another cache.
        /// </summary>
        public Dictionary<(string Region, string Key), (object Value, string Version)> GetDictionaryValues()
        {
            return Regions
                .SelectMany(r => r.Value.Entries.Select(e => (Region: r.Key, e.Key, e.Value)))
                .ToDictionary(e => (e.Region, e.Key), e => (e.Value.Value, e.Value.Version));
        }

        /// <summary>
        /// Stores the given entries (from <see cref="GetDictionaryValues"/>) in this cache, replacing
        /// entries with the same region and key.
        /// </summary>
        public void AddDictionaryValues(Dictionary<(string Region, string Key), (object Value, string Version)> values)
        {
            var now = UtcNow;
            foreach (var value in values)
                Regions.GetOrAdd(value.Key.Region, _ => new Region()).Entries[value.Key.Key] = new Entry(value.Value.Value, value.Value.Version, now);
        }

        private sealed class Region
        {
            public ConcurrentDictionary<string, Entry> Entries { get; } = new ConcurrentDictionary<string, Entry>();
            public ConcurrentDictionary<string, object> GenerationLocks { get; } = new ConcurrentDictionary<string, object>();

            /// <summary>
            /// Drops entries unused for longer than the sliding expiry, keeping the region's
            /// MinRetainedInRegion most recently used entries.
            /// </summary>
            public void RemoveExpired(StoragePolicy policy, DateTime now)
            {
                if (policy?.SlidingExpiry == null) return;

                var cutOff = now - policy.SlidingExpiry.Value;
                var retained = new HashSet<string>(Entries
                    .OrderByDescending(e => e.Value.LastAccessed)
                    .Take(Math.Max(0, policy.MinRetainedInRegion))
                    .Select(e => e.Key));

                foreach (var expired in Entries.Where(e => e.Value.LastAccessed < cutOff && !retained.Contains(e.Key)).ToList())
                    Entries.TryRemove(expired.Key, out _);
            }
        }

        private sealed class Entry
        {
            public Entry(object value, string version, DateTime now)
            {
                Value = value;
                Version = version;
                LastAccessed = now;
            }

            public object Value { get; }
            public string Version { get; }
            public DateTime LastAccessed { get; set; }
        }
    }
}
