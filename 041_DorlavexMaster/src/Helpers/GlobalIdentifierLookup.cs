/*
 * Converts user ids between their ordinal int form and a string global form. When the
 * GlobalUserIds feature flag is on, the global form is a Guid string. Guid results are cached in a
 * pair of caches per organisation, held in a static dictionary so every instance for the same
 * organisation shares them. A timer drops all of these caches every 24 hours. Misses are resolved
 * through a lazily created identifier context without auth. The generic methods handle only UserId
 * and throw ArgumentException for any other type. Database and statement lookups and every write
 * format are passed through from the constructor and feature flags.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CSharpFunctionalExtensions;
using NLog;
using Dorlavex.Identity;
using Dorlavex.Master.Repositories;
using Shared.App.Session;
using Shared.Cache;

namespace Dorlavex.Master.Helpers;

public class GlobalIdentifierLookup : IGlobalIdentifierLookup
{
    private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Keyed by organisation, each value pairs an int-to-Guid cache with a Guid-to-int cache so
    /// both directions of conversion can hit a cache.
    /// </summary>
    private static ConcurrentDictionary<OrganisationID, (RandomReplacementCache<int, Guid> idToGlobal, RandomReplacementCache<Guid, int> globalToId)> UserCachePerOrg { get; } = new();
    // ReSharper disable once NotAccessedField.Local
    private static Timer CleanupTimer { get; } = new(_ =>
    {
        try
        {
            // Clearing drops every organisation's pair at once. Instances built earlier keep their
            // own references to the old caches and keep using them.
            UserCachePerOrg.Clear();

            Logger.Info($"Dropped caches");
        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, because an unhandled exception in a timer
            // callback would end the process.
            Logger.Error(e, $"Error removing old caches");
        }
        
    }, null, TimeSpan.FromHours(24), TimeSpan.FromHours(24));
    private RandomReplacementCache<int, Guid> UserIdToGlobalCache { get; }
    private RandomReplacementCache<Guid, int> UserGlobalToIdCache { get; }

    private Lazy<IIdentifierContext<UserId, UserGuid>> LazyUserContext { get; set; }

    public GlobalIdentifierLookup(IOrganisationProvider orgProvider, Lazy<IIdentifierContext<UserId, UserGuid>> lazyUserContext, IFeatureFlagRepository featureFlagRepository, IIdentifierLookup<UserId, UserGuid> userLookup, IIdentifierLookup<DatabaseId, DatabaseGuid> databaseLookup, IIdentifierLookup<StatementId,StatementGuid> statementLookup)
    {
        GlobalUserIds = featureFlagRepository.Feature_GlobalUserIds;
        LazyUserContext = lazyUserContext;
        // The cache pair is created on this organisation's first request and reused by every later
        // instance for it.
        var (userIdToGlobalCache, userGlobalToIdCache) = UserCachePerOrg.GetOrAdd(
            orgProvider.Organisation.ID,
            _ => (new RandomReplacementCache<int, Guid>(5000, true), 
                new RandomReplacementCache<Guid, int>(5000, true)));
        UserIdToGlobalCache = userIdToGlobalCache;
        UserGlobalToIdCache = userGlobalToIdCache;
        UserIdLookup = userLookup;
        // These formats only choose how new ids are written. ToID still reads both forms whatever
        // the flag says.
        UserIdWriteFormat = featureFlagRepository.Feature_GlobalUserIds ? Format.Global : Format.Ordinal;
        DatabaseIdLookup = databaseLookup;
        DatabaseIdWriteFormat = featureFlagRepository.Feature_GlobalDatabaseIds ? Format.Global : Format.Ordinal;
        StatementIdLookup = statementLookup;
        StatementIdWriteFormat = featureFlagRepository.Feature_GlobalStatementIds ? Format.Global : Format.Ordinal;
    }
    
    public int ToID<T>(string value) where T : Identity.IGlobalIdentifiable<T, int>
    {
        if (typeof(T) == typeof(UserId))
        {
            // "0" maps to 0 without a lookup, matching ToGlobalId's mapping of 0 to "0".
            if (value == "0") return 0;
            // The Guid form is tried before the int form, whatever GlobalUserIds is set to. So a
            // Guid string goes through the cache or the context, while "42" fails Guid parsing and
            // returns 42.
            if (Guid.TryParse(value, out var guidValue))
            {
                if (UserGlobalToIdCache.Get(guidValue) is Maybe<int> fromCache && fromCache.HasValue)
                    return fromCache.Value;

                // A cache miss is resolved through the context, and only the Guid-to-int cache is
                // filled. The reverse cache is left for ToGlobalId to populate.
                var userId = LazyUserContext.Value.WithoutAuth_GetIdFromGlobalId(UserGuid.From(guidValue));
                var id = userId.Value;
                UserGlobalToIdCache.Put(guidValue, id);
                return id;
            }
            if (int.TryParse(value, out var intValue)) return intValue;

            // A string that is neither a Guid nor an integer cannot be resolved, so the method
            // throws.
            throw new ArgumentException($"Unable to lookup id: {value}");
        }
        
        throw new ArgumentException($"'{typeof(T).FullName}' has not been set up for {nameof(GlobalIdentifierLookup)}");
    }

    public string ToGlobalId<T>(int value) where T : Identity.IGlobalIdentifiable<T, int>
    {
        if (typeof(T) == typeof(UserId))
        {
            if (value == 0) return "0";

            // When the flag is off, the ordinal is returned as a decimal string and the caches are
            // not used.
            if (GlobalUserIds)
            {
                if (UserIdToGlobalCache.Get(value) is Maybe<Guid> fromCache && fromCache.HasValue)
                    return fromCache.Value.ToString();

                var globalId = LazyUserContext.Value.WithoutAuth_GetGlobalIdFromId(UserId.From(value));
                UserIdToGlobalCache.Put(value, globalId.Value);
                return globalId.Value.ToString();
            }
            
            return value.ToString();
        }
        
        throw new ArgumentException($"'{typeof(T).FullName}' has not been set up for {nameof(GlobalIdentifierLookup)}");
    }

    public bool IsExpectedFormat<T>(string globalIdentifier) where T : Identity.IGlobalIdentifiable<T,int>
    {
        if (typeof(T) == typeof(UserId))
        {
            // Unlike ToID, this check accepts only the form the flag currently selects.
            if (GlobalUserIds) return Guid.TryParse(globalIdentifier, out _);
            return int.TryParse(globalIdentifier, out _);
        }
        
        throw new ArgumentException($"'{typeof(T).FullName}' has not been set up for {nameof(GlobalIdentifierLookup)}");
    }

    /// <summary>
    /// Lookup for <see cref="UserId"/>. Not null and doesn't return default values. It will throw if there is a
    /// value mismatch
    /// </summary>
    public IIdentifierLookup<UserId, UserGuid> UserIdLookup { get; }

    /// <summary>
    /// The format of our newly generated user ids
    /// </summary>
    public Format UserIdWriteFormat { get; }

    /// <summary>
    /// Lookup for <see cref="DatabaseId"/>. Not null and doesn't return default values. It will throw if there is a
    /// value mismatch.
    /// </summary>
    public IIdentifierLookup<DatabaseId, DatabaseGuid> DatabaseIdLookup { get; }

    /// <summary>
    /// The format of our newly generated database ids
    /// </summary>
    public Format DatabaseIdWriteFormat { get; }

    /// <summary>
    /// Lookup for <see cref="StatementId"/>. Not null and doesn't return default values. It will throw if there is a
    /// value mismatch
    /// </summary>
    public IIdentifierLookup<StatementId, StatementGuid> StatementIdLookup { get; }

    /// <summary>
    /// The format of our newly generated statement ids
    /// </summary>
    public Format StatementIdWriteFormat { get; }

    /// <summary>
    /// Read once from the feature flag at construction, so its value is fixed for the lifetime of
    /// the instance.
    /// </summary>
    public bool GlobalUserIds { get; }
}
