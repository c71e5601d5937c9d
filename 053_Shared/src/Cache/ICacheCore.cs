using System;
using Dorlavex.Cache;

namespace Shared.Cache
{
    /// <summary>
    /// A keyed cache of values grouped in regions. A value stored with a version is only returned
    /// while the caller asks for that same version (e.g. the database's last-built time), so a
    /// rebuilt database never gets an old value.
    /// </summary>
    public interface ICacheCore
    {
        /// <summary>
        /// The cached value, or the type's default when there is none (or it is of another version).
        /// </summary>
        T Retrieve<T>(string key, StoragePolicy policy = null, string version = null);

        void Store<T>(string key, T value, StoragePolicy policy = null, string version = null);

        void Remove(string key, StoragePolicy policy = null);

        void ClearRegion(string regionName);

        /// <summary>
        /// The cached value when the cache policy allows it and one of this version is there;
        /// otherwise the generated value, stored unless the cache policy says not to (a null value
        /// only when <paramref name="storeNullValue"/>). Two callers asking for the same missing
        /// entry at once generate it once.
        /// </summary>
        T RetrieveOrGenerateValue<T>(string key, Func<T> generator, string version = null, bool storeNullValue = false, CachePolicy cachePolicy = CachePolicy.Allow, StoragePolicy policy = null);
    }
}
