using System.Collections.Generic;

namespace Dorlavex.Branding;

/// <summary>
/// These differ from Company. Brironix uses the product name and a different site here.
/// </summary>
public record Saml(string OrganisationName, string OrganisationUrl)
{
    internal static Saml FromName(string brandName) => s_map[brandName];

    private static readonly Dictionary<string, Saml> s_map = new()
    {
        { "Dorlavex", new Saml(OrganisationName: "Dorlavex Ltd", OrganisationUrl: "https://www.vendor.example") },
        { "Brironix", new Saml(OrganisationName: "Brironix Data Analytics", OrganisationUrl: "https://www.oem.example") },
    };
}
