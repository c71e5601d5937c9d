/*
 * Checks the shared caches. It covers CacheCore's versioned retrieve-or-generate under each cache
 * policy, and its sliding expiry with a minimum kept per region. It also covers the static
 * InProcCache, keyed by session, and the capacity limit of RandomReplacementCache. Each CacheCore
 * is given a new Guid as its name, so no two instances share a name.
 */
using System;
using Dorlavex.Cache;
using Shared.Cache;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class CacheTests
    {
        /// <summary>
        /// Overrides UtcNow so a test moves time by setting Now instead of waiting.
        /// </summary>
        private class ClockedCache : CacheCore
        {
            public ClockedCache() : base(Guid.NewGuid().ToString()) { }
            public DateTime Now { get; set; } = new DateTime(2024, 1, 1);
            protected override DateTime UtcNow => Now;
        }

        [Fact]
        public void Value_is_generated_once_per_version_and_cache_policy_is_honoured()
        {
            var cache = new CacheCore(Guid.NewGuid().ToString());
            var calls = 0;
            // Each generation increments calls, so the suffix of the returned value shows how many
            // times generate has run.
            Func<string> generate = () => "v" + ++calls;

            Assert.Equal("v1", cache.RetrieveOrGenerateValue("k", generate, "built-1"));
            // Same version, so the value is served from the cache and generate is not called.
            Assert.Equal("v1", cache.RetrieveOrGenerateValue("k", generate, "built-1"));
            Assert.Equal("v2", cache.RetrieveOrGenerateValue("k", generate, "built-2"));
            // Bypass generates v3 but does not store it, since the following Retrieve still
            // returns v2. Refresh generates v4 and stores it.
            Assert.Equal("v3", cache.RetrieveOrGenerateValue("k", generate, "built-2", cachePolicy: CachePolicy.Bypass));
            Assert.Equal("v2", cache.Retrieve<string>("k", version: "built-2"));
            Assert.Equal("v4", cache.RetrieveOrGenerateValue("k", generate, "built-2", cachePolicy: CachePolicy.Refresh));
            Assert.Equal("v4", cache.Retrieve<string>("k", version: "built-2"));
        }

        [Fact]
        public void Unused_entries_expire_but_the_region_keeps_its_minimum()
        {
            var cache = new ClockedCache();
            var policy = new StoragePolicy { RegionName = "r", SlidingExpiry = TimeSpan.FromHours(1), MinRetainedInRegion = 1 };
            cache.Store("old", 1, policy);
            cache.Now = cache.Now.AddMinutes(10);
            cache.Store("newer", 2, policy);

            // Both entries are now past the one-hour sliding expiry. The older one is dropped, but
            // the region keeps its one most recent entry.
            cache.Now = cache.Now.AddHours(2);

            // Retrieve returns default(int), which is 0, for a missing entry.
            Assert.Equal(0, cache.Retrieve<int>("old", policy));
            Assert.Equal(2, cache.Retrieve<int>("newer", policy));

            // Clearing the region removes even the retained entry.
            cache.ClearRegion("r");
            Assert.Equal(0, cache.Retrieve<int>("newer", policy));
        }

        [Fact]
        public void Session_values_are_kept_per_session()
        {
            // InProcCache is static, so this state is shared with every other test that uses it.
            InProcCache.Set("session-a", "Cloudy", "org", "A");

            Assert.True(InProcCache.TryGetAs("session-a", "Cloudy", "org", out string value));
            Assert.Equal("A", value);
            Assert.False(InProcCache.TryGetAs("session-b", "Cloudy", "org", out value));
            // A value stored as a string is not returned when asked for as an int.
            Assert.False(InProcCache.TryGetAs("session-a", "Cloudy", "org", out int _));

            InProcCache.ClearSession("session-a", null);
            Assert.False(InProcCache.TryGetAs("session-a", "Cloudy", "org", out value));
        }

        [Fact]
        public void Random_replacement_cache_never_exceeds_its_capacity()
        {
            var cache = new RandomReplacementCache<int, Guid>(3, true);
            for (var i = 0; i < 10; i++) cache.Put(i, Guid.NewGuid());

            Assert.Equal(3, cache.Count);
            // The last key put, 9, is still present after eviction.
            Assert.True(cache.Get(9).HasValue);
            Assert.False(cache.Get(100).HasValue);
        }
    }
}
