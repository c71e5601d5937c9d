/*
 * Maps a brand key to its company name and web site; FromName indexes a fixed static dictionary,
 * so an unknown key raises KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Dorlavex.Branding;

public record Company(string Name, string WebSite)
{
    internal static Company FromName(string brandName) => s_map[brandName];

    private static readonly Dictionary<string, Company> s_map = new()
    {
        { "Dorlavex", new Company("Dorlavex Software", "https://www.vendor.example") },
        { "Brironix", new Company("Brironix Software Corporation", "https://www.partner.example/") },
    };
}
