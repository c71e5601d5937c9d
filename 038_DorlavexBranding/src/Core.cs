/*
 * Holds per-brand core product settings: display and short names, default cube prefix,
 * health-check service URL, an optional dashboard call-to-action URL and image assets. A static
 * dictionary keyed by brand name is built once during type initialization, and FromName returns
 * the stored instance, so callers share it.
 */
using System.Collections.Generic;

namespace Dorlavex.Branding;

/// <summary>
/// ExternalDashboardCTAUrl may be null, and is for Brironix, so callers must handle its absence.
/// </summary>
public record Core(
    string Name,
    string ShortName,
    string DefaultCubePrefix,
    string HealthCheckServiceUrl,
    string? ExternalDashboardCTAUrl,
    CoreAssets Assets
)
{
    internal static Core FromName(string brandName) => s_map[brandName];

    /// <summary>
    /// Each entry calls CoreAssets.FromName, so a key missing from the CoreAssets map makes this
    /// initializer fail and Core unusable through a TypeInitializationException.
    /// </summary>
    private static readonly Dictionary<string, Core> s_map = new()
    {
        {
            "Dorlavex",
            new Core(
                Name: "Dorlavex",
                ShortName: "Dorlavex",
                DefaultCubePrefix: "Dorlavex",
                HealthCheckServiceUrl: "https://service.vendor.example",
                ExternalDashboardCTAUrl: "http://share.example/share-a-dashboard",
                Assets: CoreAssets.FromName("Dorlavex")
            )
        },
        {
            "Brironix",
            new Core(
                Name: "Brironix Data Analytics",
                ShortName: "EDA",
                DefaultCubePrefix: "Brironix",
                HealthCheckServiceUrl: "https://service.oem.example",
                ExternalDashboardCTAUrl: null,
                Assets: CoreAssets.FromName("Brironix")
            )
        },
    };
}
