/*
 * Reports whether the React homepage can load: the feature flag must be on and the
 * FrontendAssetsBaseUrl setting must be non-empty. Otherwise it returns false.
 */
using NLog;
using LogManager = NLog.LogManager;
#nullable enable

namespace Dorlavex.Controllers.ExternalFrontendAssets.ReactHomepage;

public static class CanLoadReactHomepage
{
    public static bool Check(bool reactHomePageFeatureFlagValue)
    {
        if (!reactHomePageFeatureFlagValue)
        {
            return false;
        }

        var frontendAssetsBaseUrl = GetFrontendAssetsUrl.LoadBaseUrl();
        if (string.IsNullOrEmpty(frontendAssetsBaseUrl))
        {
            return false;
        }

        return true;
    }
}
