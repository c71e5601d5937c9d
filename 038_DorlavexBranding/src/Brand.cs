namespace Dorlavex.Branding;

public record Brand(string Name, Company Company, Core Core, Installers Installers, Saml Saml, Sync Sync)
{
    public static Brand FromName(string brandName)
    {
        // The long product name is folded onto the "Brironix" key. Any other name must be a key in
        // every map, or the lookup throws.
        brandName = brandName == "BrironixDataAnalytics" ? "Brironix" : brandName;

        return new Brand(
            brandName,
            Company.FromName(brandName),
            Core.FromName(brandName),
            Installers.FromName(brandName),
            Saml.FromName(brandName),
            Sync.FromName(brandName)
        );
    }
}
