/*
 * Caches conversions between an ordinal identifier and its global counterpart in static
 * dictionaries. Because the dictionaries are static members of a generic class, each
 * TOrdinal/TGlobal pair has its own dictionaries and timer, shared by all instances of that pair.
 * Misses are resolved through a lazily created context without auth. A timer clears both
 * directions every 24 hours, the first time 24 hours after the type is first used.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Shared.App.Session;
using System.Linq.Expressions;
using NLog;

namespace Dorlavex.Master.Helpers;

public class IdentifierLookup<TOrdinal,TGlobal> : IIdentifierLookup<TOrdinal,TGlobal>
    where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
    where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
{

    /// <summary>
    /// Ordinal keys include the organisation Guid, so equal ordinals in different organisations map
    /// to separate entries.
    /// </summary>
    protected static ConcurrentDictionary<ValueTuple<Guid, TOrdinal>, TGlobal> OrdinalToGlobalLookup { get; } = new();
    /// <summary>
    /// Global keys stand alone, and the organisation Guid is stored alongside the ordinal in the
    /// value.
    /// </summary>
    protected static ConcurrentDictionary<TGlobal, ValueTuple<Guid, TOrdinal>> GlobalToOrdinalLookup { get; } = new();
    // ReSharper disable once NotAccessedField.Local
    private static Timer CleanupTimer { get; } = new Timer(_ =>
    {
        try
        {
            OrdinalToGlobalLookup.Clear();
            GlobalToOrdinalLookup.Clear();
            
            Logger.Info($"Purged {typeof(TOrdinal)} -> {typeof(TGlobal)} cache");
        }
        catch (Exception e)
        {
            Logger.Error(e, $"Error purging {typeof(TOrdinal)} -> {typeof(TGlobal)} cache");
        }
    }, null, TimeSpan.FromHours(24), TimeSpan.FromHours(24));
    private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

    public IdentifierLookup(IOrganisationProvider organisationProvider, Lazy<IIdentifierContext<TOrdinal,TGlobal>> lazyResolvingContext)
    {
        OrganisationProvider = organisationProvider;
        LazyResolvingContext = lazyResolvingContext;
    }

    private IOrganisationProvider OrganisationProvider { get; }
    private Lazy<IIdentifierContext<TOrdinal, TGlobal>> LazyResolvingContext { get; }

    public TOrdinal GlobalToOrdinal(TGlobal global)
    {
        // Under concurrent calls, GetOrAdd may run the factory more than once, but only one result
        // is stored. Only Item2 (the ordinal) is returned.
        return GlobalToOrdinalLookup.GetOrAdd(global,
                key => (OrganisationProvider.Organisation.ID.Value, LazyResolvingContext.Value.WithoutAuth_GetIdFromGlobalId(key)))
            .Item2;
    }

    public TGlobal OrdinalToGlobal(TOrdinal ordinal)
    {
        // The organisation is read on every call to build the key, so each instance resolves
        // against its current organisation.
        return OrdinalToGlobalLookup.GetOrAdd((OrganisationProvider.Organisation.ID.Value, ordinal),
            key => LazyResolvingContext.Value.WithoutAuth_GetGlobalIdFromId(key.Item2));
    }
}
