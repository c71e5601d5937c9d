/*
 * Resolves app-generated data in two steps: it loads the stored record by id, then hands the
 * request to the provider registered for that record's type. A missing record or an unregistered
 * type yields Maybe.None rather than an exception. Only the Grouping type has a provider, and it
 * is supplied through the constructor.
 */
using Dorlavex.Master.Abstractions.AppGeneratedItems;
using Dorlavex.Master.Contexts;
using System;
using System.Collections.Generic;
using System.Data;
using CSharpFunctionalExtensions;
using AppGeneratedDataType = Dorlavex.Master.Models.AppGeneratedDataType;
using AppGeneratedDataEntity = Dorlavex.Master.Models.AppGeneratedData;

namespace Dorlavex.Master.AppGeneratedDataProvider;

public class AppGeneratedDataProvider : IAppGeneratedDataProvider
{
    private readonly Dictionary<AppGeneratedDataType, IAppGeneratedDataProvider> _registry;
    private readonly IAppGeneratedDataContext _appGeneratedDataContext;
    
    public AppGeneratedDataProvider(IAppGeneratedDataContext appGeneratedDataContext, IAppGeneratedDataProvider groupingsProvider)
    {
        _appGeneratedDataContext = appGeneratedDataContext;
        // The registry is fixed at construction, so any type without an entry here makes both
        // lookups return None.
        _registry = new Dictionary<AppGeneratedDataType, IAppGeneratedDataProvider>
        {
            { AppGeneratedDataType.Grouping, groupingsProvider }
        };
    }

    public Maybe<AppGeneratedMetadata> GetMetadata(AppGeneratedDataId appGeneratedDataId)
    {
        var appGeneratedData = GetAppGeneratedData(appGeneratedDataId);
        // The type provider receives the original id, not the loaded record, which is used only to
        // choose the provider.
        return appGeneratedData.Bind(
            a => _registry.TryGetValue(a.Type, out var provider) 
                ? provider.GetMetadata(appGeneratedDataId) 
                : Maybe<AppGeneratedMetadata>.None);
    }

    public Maybe<AppGeneratedData> GetData(AppGeneratedDataId appGeneratedDataId)
    {
        var appGeneratedData = GetAppGeneratedData(appGeneratedDataId);
        return appGeneratedData.Bind(
            a => _registry.TryGetValue(a.Type, out var provider) 
                ? provider.GetData(appGeneratedDataId) 
                : Maybe<AppGeneratedData>.None);
    }

    private Maybe<AppGeneratedDataEntity> GetAppGeneratedData(AppGeneratedDataId appGeneratedDataID)
    {
        var appGeneratedData = _appGeneratedDataContext.GetOrDefault(appGeneratedDataID.Value);
        // Maybe.From turns a null from GetOrDefault into None, so the Bind calls skip the provider
        // entirely.
        return Maybe.From(appGeneratedData);
    }

    public Maybe<IDataReader> GetDataReader(AppGeneratedDataId appGeneratedDataId)
    {
        // Every call throws, whatever the id; data readers are not dispatched by type.
        throw new NotSupportedException();
    }
}
