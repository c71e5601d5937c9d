/*
 * Builds relative brand image paths under Content/img/branding/ plus the brand's subdirectory;
 * FromName returns a shared instance from a fixed map.
 */
using System.Collections.Generic;

namespace Dorlavex.Branding;

public record CoreAssets(string ImagesSubdirectory)
{
    /// <summary>
    /// No leading slash, so the path stays relative to whatever base the caller combines it with.
    /// </summary>
    private string GetRelativeImageDirectoryPath() => $"Content/img/branding/{ImagesSubdirectory}";

    /// <summary>
    /// For subdirectory "Brironix", "logo.png" becomes "Content/img/branding/Brironix/logo.png", a
    /// relative, forward-slash path.
    /// </summary>
    private string GetRelativeImagePath(string filename) => $"{GetRelativeImageDirectoryPath()}/{filename}";

    public string GetEmailLogo() => GetRelativeImagePath("logo.png");

    internal static CoreAssets FromName(string brandName) => s_map[brandName];

    private static readonly Dictionary<string, CoreAssets> s_map = new()
    {
        { "Dorlavex", new CoreAssets("Dorlavex") },
        { "Brironix", new CoreAssets("Brironix") },
    };
}
