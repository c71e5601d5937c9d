namespace Dorlavex.Cache
{
    /// <summary>
    /// What a lookup may do with the cache.
    /// </summary>
    public enum CachePolicy
    {
        /// <summary>Use a current cached value, otherwise generate and store one.</summary>
        Allow,

        /// <summary>Generate without reading or writing the cache.</summary>
        Bypass,

        /// <summary>Generate and store, replacing any cached value.</summary>
        Refresh,

        /// <summary>As <see cref="Bypass"/>.</summary>
        Off,

        /// <summary>As <see cref="Allow"/>: a current cached value is returned before anything is generated.</summary>
        ReturnCacheThenEagerlyLookup,

        /// <summary>As <see cref="Allow"/>: the value already generated when there is one, else a new one.</summary>
        ValueIfAlreadyGeneratedElseNew,
    }
}
