/*
 * Gathers every setting name that starts with "Feature_Rebates_" and maps each to the current
 * user's value, or to the global value when the user has none. Names whose resolved value is null,
 * empty or whitespace are left out of the result.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Helpers;

public class RebatesFeatureFlagsProvider : IRebatesFeatureFlagsProvider
{
    private readonly IMasterEntities _masterEntities;
    private readonly IBaseSettingContext _baseSettingContext;

    public RebatesFeatureFlagsProvider(IMasterEntities masterEntities, IBaseSettingContext baseSettingContext)
    {
        _masterEntities = masterEntities;
        _baseSettingContext = baseSettingContext;
    }

    public Dictionary<string, string> GetFeatureFlagValues()
    {
        const string FeatureRebates = $"Feature_Rebates_";

        // Distinct runs before ToDictionary, so a name held by several setting rows, for example a
        // user row and a global row, does not throw on a duplicate key. The value lookups run once
        // per name after the query is materialised.
        return _masterEntities.EFSettings
            .Select(s => s.Name)
            .Distinct()
            .Where(n => n.StartsWith(FeatureRebates))
            .ToDictionary(n => n,
                n => _baseSettingContext.GetCurrentUserSettingValueOrDefault(n) ?? _baseSettingContext.GetGlobalSettingValueOrDefault(n))
            .Where(kv => !string.IsNullOrWhiteSpace(kv.Value))
            .ToDictionary(kv => kv.Key, kv => kv.Value);
    }
}
